/*
 * Holds one typed value in a dependency property so that it can be bound, and also exposes it
 * untyped. The untyped setter casts, so a value of another type fails there.
 */
using System.Windows;

namespace Designer3DLib.CustomServices
{
	public class PropertyProxy<T> : DependencyObject, Services.IPropertyProxy<T>
	{
		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(T), typeof(PropertyProxy<T>));

		#region IPropertyProxy Members

		public T Value
		{
			get { return (T)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		object Services.IPropertyProxy.Value
		{
			get { return Value; }
			set { Value = (T)value; }
		}

		#endregion
	}

	public class PropertyProxy : PropertyProxy<object>
	{
	}
}
