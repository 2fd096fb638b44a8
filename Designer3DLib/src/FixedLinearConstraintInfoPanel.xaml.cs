/*
 * Shows a FixedLinearConstraint. The constraint is stored in the read-only Object property, and
 * DataContext is bound to Object so the XAML bindings resolve against it. The pivot box is bound
 * two-way to PivotPoint in code.
 */
using System.Windows;
using System.Physics.RidgedBody.NewtonDynamics;

namespace Designer3DLib
{
    public partial class FixedLinearConstraintInfoPanel : IInfoPanel
    {
        /// <summary>
        /// The key is protected, so only this class and subclasses can set Object.
        /// </summary>
        protected static readonly DependencyPropertyKey ObjectPropertyKey =
            DependencyProperty.RegisterReadOnly("Object", typeof(object), typeof(FixedLinearConstraintInfoPanel), null);

        public static readonly DependencyProperty ObjectProperty =
            ObjectPropertyKey.DependencyProperty;

        public object Object
        {
            get { return GetValue(ObjectProperty); }
            protected set { SetValue(ObjectPropertyKey, value); }
        }


        public FixedLinearConstraintInfoPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to this() so that InitializeComponent has created _pivotPoint before it is bound.
        /// </summary>
        public FixedLinearConstraintInfoPanel(FixedLinearConstraint constraint) : this()
        {
            SetValue(ObjectPropertyKey, constraint);
            WPFLibrary.BindingHelper.SetBinding(this, DataContextProperty, ObjectProperty);
            // The pivot is bound here, as XAML cannot name the nested Point3D converter.
            _pivotPoint.SetBinding(Vector3DTextBox.VectorProperty, new System.Windows.Data.Binding("PivotPoint") { Mode = System.Windows.Data.BindingMode.TwoWay, Converter = new Vector3DTextBox.PointToVector3DConverter() });
        }
    }
}
