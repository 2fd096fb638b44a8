/*
 * A content control that carries an extra Label object and a ControlTemplate for showing it. Both
 * are dependency properties, so they can be bound or styled. The class uses its own default style
 * key so a theme style can apply.
 */
using System.Windows.Controls;
using System.Windows;

namespace Designer3DLib
{
	public class LabelDecorator : ContentControl
	{
		public static readonly DependencyProperty LabelProperty;
		public static readonly DependencyProperty LabelTemplateProperty;

		static LabelDecorator()
		{
			//  Setup dependency properties for this control.
			LabelProperty = DependencyProperty.Register("Label", typeof(object), typeof(LabelDecorator));
			// LabelTemplate is typed as ControlTemplate, not DataTemplate, so a style must supply
			// a control template.
			LabelTemplateProperty = DependencyProperty.Register("LabelTemplate", typeof(ControlTemplate), typeof(LabelDecorator));

			//  Override ContentControl defaults
			DefaultStyleKeyProperty.OverrideMetadata(typeof(LabelDecorator),
				new FrameworkPropertyMetadata(typeof(LabelDecorator)));
		}

		public object Label
		{
			get { return GetValue(LabelProperty); }
			set { SetValue(LabelProperty, value); }
		}

		public ControlTemplate LabelTemplate
		{
			get { return (ControlTemplate)GetValue(LabelTemplateProperty); }
			set { SetValue(LabelTemplateProperty, value); }
		}
	}
}
