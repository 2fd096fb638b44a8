/*
 * Info panel for a hinge joint. The joint is stored in the read-only Object property, which is
 * bound to DataContext so the XAML bindings resolve against the joint. Its pivot point is bound
 * two-way to a vector text box through a point-to-vector converter.
 */
namespace Designer3DLib
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Physics.RidgedBody.NewtonDynamics;
    using WPFLibrary;

    /// <summary>
    /// Interaction logic for HingeJointInfoPanel.xaml
    /// </summary>
    public partial class HidgeJointInfoPanel : UserControl, IInfoPanel
    {
		/// <summary>
		/// The key is protected, so only this type or a subclass can set Object.
		/// </summary>
		protected static readonly DependencyPropertyKey ObjectPropertyKey = DependencyProperty.RegisterReadOnly("Object", typeof(object), typeof(HidgeJointInfoPanel), null);
		public static readonly DependencyProperty ObjectProperty = ObjectPropertyKey.DependencyProperty;


        public HidgeJointInfoPanel()
        {
            InitializeComponent();
        }
		public object Object
		{
			get { return GetValue(ObjectProperty); }
			protected set { SetValue(ObjectPropertyKey, value); }
		}



        public HidgeJointInfoPanel(HingeJoint joint)
            : this()
        {
            SetValue(ObjectPropertyKey, joint);
            // DataContext follows Object, so replacing Object rebinds the whole panel.
            BindingHelper.SetBinding(this, HidgeJointInfoPanel.DataContextProperty, ObjectProperty);
            // The pivot is bound here, as XAML cannot name the nested Point3D converter.
            _positon.SetBinding(Vector3DTextBox.VectorProperty, new System.Windows.Data.Binding("PivotPoint") { Mode = System.Windows.Data.BindingMode.TwoWay, Converter = new Vector3DTextBox.PointToVector3DConverter() });
        }



        /// <summary>
        /// XAML hook that filters typed text through the shared number filter.
        /// </summary>
        protected void NumberPreviewTextInput(object sender, TextCompositionEventArgs e) { TextBoxTools.NumberPreviewTextInput(sender, e); }

    }
}
