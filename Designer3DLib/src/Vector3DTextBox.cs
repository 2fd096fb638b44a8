/*
 * Edits a Vector3D through three template text boxes, one per component, and mirrors the vector in
 * a Text string. A change to Vector writes the rounded components into the boxes and into Text. A
 * change to Text parses the string into Vector. Typing in any box rebuilds Vector from all three
 * boxes and sets Text. The _changing flag stops these updates from re-entering one another.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Media3D;

namespace Designer3DLib
{
	[TemplatePart(Name = "PART_XTextBox", Type = typeof(TextBox))]
	[TemplatePart(Name = "PART_YTextBox", Type = typeof(TextBox))]
	[TemplatePart(Name = "PART_ZTextBox", Type = typeof(TextBox))]
	public class Vector3DTextBox : Control
	{
		public static readonly DependencyProperty VectorProperty;
		public static readonly DependencyProperty TextProperty;
		public static readonly DependencyProperty IsReadOnlyProperty;

		/// <summary>
		/// True while one handler is pushing values, so the change notifications raised in the
		/// meantime do nothing.
		/// </summary>
		private bool _changing;
		private TextBox _xTextBox;
		private TextBox _yTextBox;
		private TextBox _zTextBox;

		static Vector3DTextBox()
		{
			// Bindings on Vector default to updating their source on LostFocus and are not two-way
			// by default.
			VectorProperty = DependencyProperty.Register(
				"Vector",
				typeof(Vector3D),
				typeof(Vector3DTextBox),
				new FrameworkPropertyMetadata(
					new Vector3D(),
					FrameworkPropertyMetadataOptions.None,
					OnVectorPropertyChanged, null, false, UpdateSourceTrigger.LostFocus));

			TextProperty = DependencyProperty.Register
				("Text",
					typeof(string),
					typeof(Vector3DTextBox),
					new PropertyMetadata("", OnTextPropertyChanged));

			IsReadOnlyProperty = DependencyProperty.Register
				("IsReadOnly",
					typeof(bool),
					typeof(Vector3DTextBox),
					new PropertyMetadata(false));

			// The default style is keyed on this type. A PART_ element that is missing stays null,
			// and one that is not a TextBox makes OnApplyTemplate throw.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(Vector3DTextBox),
				new FrameworkPropertyMetadata(typeof(Vector3DTextBox)));
		}

		private static void OnVectorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var textBox = (Vector3DTextBox)d;
			var value = (Vector3D)e.NewValue;

			// This returns early when the change comes from OnTextPropertyChanged or
			// OnUpdateVector.
			if (textBox._changing)
				return;

			textBox._changing = true;

			// Shown with 4 decimals in the current culture, e.g. 1.234567 shows as 1.2346; NaN and
			// infinity are shown as they are.
			if (textBox._xTextBox != null)
				textBox._xTextBox.Text = Math.Round(value.X, 4).ToString();
			if (textBox._yTextBox != null)
				textBox._yTextBox.Text = Math.Round(value.Y, 4).ToString();
			if (textBox._zTextBox != null)
				textBox._zTextBox.Text = Math.Round(value.Z, 4).ToString();
			// Text follows the new Vector too, without taking the place of a binding on it.
			textBox.SetCurrentValue(TextProperty, value.ToString());

			textBox._changing = false;
		}

		public Vector3D Vector
		{
			get { return (Vector3D)GetValue(VectorProperty); }
			set { SetValue(VectorProperty, value); }
		}

		private static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var textBox = (Vector3DTextBox)d;
			var value = (string)e.NewValue;
			if (textBox._changing)
				return;

			// Parsed before the guard is set, so text that does not parse leaves the guard clear.
			var vector = Vector3D.Parse(value);
			textBox._changing = true;
			// With the guard set, OnVectorPropertyChanged returns early here, which is why it is
			// called again once the guard is cleared.
			textBox.Vector = vector;
			textBox._changing = false;
			// The fields are brought to the parsed value, as for any other Vector change.
			OnVectorPropertyChanged(textBox, new DependencyPropertyChangedEventArgs(VectorProperty, textBox.Vector, textBox.Vector));
		}

		#region Properties

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public bool IsReadOnly
		{
			get { return (bool)GetValue(IsReadOnlyProperty); }
			set { SetValue(IsReadOnlyProperty, value); }
		}

		#endregion

		#region Class PointToVector3DConverter

		/// <summary>
		/// Point3D and Vector3D convert into each other through explicit casts that keep X, Y and
		/// Z; any other value is passed through unchanged.
		/// </summary>
		[ValueConversion(typeof(Vector3D), typeof(Point3D))]
		public class PointToVector3DConverter : IValueConverter
		{
			#region IValueConverter Members

			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				if (value is Point3D)
					return (Vector3D)(Point3D)value;
				return value;
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				if (value is Vector3D)
					return (Point3D)(Vector3D)value;
				return value;
			}

			#endregion
		}

		#endregion

		public Vector3DTextBox()
		{
			// TextChanged bubbles up from the inner boxes, so an edit in any box reaches
			// OnUpdateVector. The same event fires when OnVectorPropertyChanged writes box text,
			// and the guard turns those calls away.
			AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(OnTextChanged));
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			_xTextBox = (TextBox)GetTemplateChild("PART_XTextBox");
			_yTextBox = (TextBox)GetTemplateChild("PART_YTextBox");
			_zTextBox = (TextBox)GetTemplateChild("PART_ZTextBox");
			// Vector may be set before the template is applied, so the newly found boxes are
			// filled from its current value.
			OnVectorPropertyChanged(this, new DependencyPropertyChangedEventArgs(VectorProperty, Vector, Vector));
		}

		protected void OnTextChanged(object sender, TextChangedEventArgs e)
		{
			OnUpdateVector();
		}

		protected override void OnPreviewTextInput(TextCompositionEventArgs e)
		{
			// Preview text input tunnels through this control before it reaches an inner box, so
			// this one filter covers all three boxes.
			TextBoxTools.NumberPreviewTextInput(this, e);
		}

		/// <summary>
		/// A missing box or text that does not parse counts as 0; for example, "1.5", "" and "abc"
		/// give (1.5, 0, 0). The guard stops the Vector change from rewriting the box the user is
		/// typing in, and stops the Text change from parsing the string again.
		/// </summary>
		protected void OnUpdateVector()
		{
			if (_changing)
				return;

			_changing = true;
			Vector = new Vector3D(ToDouble(_xTextBox), ToDouble(_yTextBox), ToDouble(_zTextBox));
			Text = Vector.ToString();
			_changing = false;
		}

		private static double ToDouble(TextBox value)
		{
			if (value != null)
				return ToDouble(value.Text);
			return 0.0;
		}

		/// <summary>
		/// Parses with the current culture and returns 0 on failure, so a partial entry such as "-"
		/// reads as 0.
		/// </summary>
		private static double ToDouble(string value)
		{
			double result;
			if (double.TryParse(value, out result))
				return result;
			return 0.0;
		}
	}
}
