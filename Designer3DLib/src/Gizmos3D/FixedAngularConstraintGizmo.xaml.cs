/*
 * Gizmo for a joint's fixed angular constraint. A DirectionTransform property is bound two ways to
 * the constraint's direction through a converter. The gizmo's placement is built from a fixed
 * scale, that direction transform and the base class transform, in that order.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Ink;
using Designer3DLib.Services;
using WPFLibrary;
using System.Windows.Media.Media3D;
using WPFLibrary.Converters;
using System.Physics.RidgedBody.NewtonDynamics;

namespace Designer3DLib.Gizmos3D
{
    /// <summary>
    /// Interaction logic for FixedAngularConstraintGizmo.xaml
    /// </summary>
    public partial class FixedAngularConstraintGizmo : UserJointConstraintGizmo
    {
        public FixedAngularConstraintGizmo(UserJoint joint, FixedAngularConstraint constraint)
            : base(joint, constraint)
        {
            InitializeComponent();

            // The binding is TwoWay, so a change to DirectionTransform is converted back and
            // written into the constraint's direction.
            this.SetBinding(DirectionTransformProperty, constraint, FixedLinearConstraint.DirectionProperty, System.Windows.Data.BindingMode.TwoWay, new DirectionToZTransform3DConverter());      
        }

        public Transform3D DirectionTransform
        {
            get { return (Transform3D)GetValue(DirectionTransformProperty); }
            set { SetValue(DirectionTransformProperty, value); }
        }
        // Using a DependencyProperty as the backing store for DirectionTransform.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DirectionTransformProperty =
            DependencyProperty.Register("DirectionTransform", typeof(Transform3D), typeof(FixedAngularConstraintGizmo),
            new PropertyMetadata(Transform3D.Identity));

        protected override Transform3D GetDesiredTransform(Visual3D overlayVisual)
        {
            // Children of the group are applied in order. The model is first shrunk to 40%, then
            // turned to the constraint direction, then placed by the base transform.
            return new Transform3DGroup { Children =  { new ScaleTransform3D(0.4, 0.4,0.4) , DirectionTransform, base.GetDesiredTransform(overlayVisual) }};
            
        }

        /// <summary>
        /// Gives a typed view of the base constraint. The getter's cast throws if the base holds
        /// any other constraint type.
        /// </summary>
        public new FixedAngularConstraint Constraint
        {
            get
            {
                return (FixedAngularConstraint)base.Constraint;
            }
            set
            {
                base.Constraint = value;
            }
        }

    }
}
