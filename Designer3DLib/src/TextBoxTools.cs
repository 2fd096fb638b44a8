/*
 * Keyboard helpers for text boxes: they push a binding to its source on Return and block typed
 * text that is not part of a number.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace Designer3DLib
{
	public static class TextBoxTools
	{
		public static void UpdateOnEnter(object sender, KeyEventArgs e, DependencyProperty property)
		{
			if (e.Key == Key.Return)
			{
				// The binding is taken from the element that raised the event, so one handler can
				// serve several boxes.
				BindingExpression binding = ((FrameworkElement)e.Source).GetBindingExpression(property);
				if (binding != null)
				{
					binding.UpdateSource();
				}
			}
		}

		public static void NumberPreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			var numberFormatInfo = NumberFormatInfo.CurrentInfo;
			// Sign, infinity and decimal separator strings are let through, since on their own
			// they do not parse as a double; typing "-" before the digits is one example.
			if (e.Text == numberFormatInfo.NegativeSign
				|| e.Text == numberFormatInfo.NegativeInfinitySymbol
				|| e.Text == numberFormatInfo.NumberDecimalSeparator
				|| e.Text == numberFormatInfo.PositiveInfinitySymbol
				|| e.Text == numberFormatInfo.PositiveSign)
				return;

			double result;
			// Any other input must parse as a double in the current culture, so "7" passes and "a"
			// is blocked by marking the event handled.
			if (!double.TryParse(e.Text, out result))
			{
				e.Handled = true;
				return;
			}
		}
	}
}
