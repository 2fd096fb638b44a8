/*
 * Binding converter that passes a value through as a Visual3D only when the target type is exactly
 * Visual3D, and otherwise returns DependencyProperty.UnsetValue; ConvertBack applies the same
 * rule.
 */
namespace Designer3DLib.Converters
{
	using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
	using System.Windows.Media.Media3D;

	[ValueConversion(typeof(DependencyObject), typeof(Visual3D))]
	public class Visual3DConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (targetType == typeof(Visual3D))
			{
				// A value that is not a Visual3D throws here; null passes through as null.
				return (Visual3D)value;
			}
			return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return Convert(value, targetType, parameter, culture);
		}
	}
}
