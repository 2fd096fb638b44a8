/*
 * Base gizmo for a user joint that carries a constraint. The constraint is kept in a dependency
 * property, and the inherited Joint is narrowed to UserJoint.
 */
using System.Windows;
using System.Physics.RidgedBody.NewtonDynamics;

namespace Designer3DLib.Gizmos3D
{
    public class UserJointConstraintGizmo : JointGizmo
    {
        /// <summary>
        /// Registered with RegisterAttached, yet read and written here through the instance
        /// property.
        /// </summary>
        public static readonly DependencyProperty ConstraintProperty =
            DependencyProperty.RegisterAttached("Constraint",
                typeof (UserJointConstraint),
                typeof (UserJointConstraintGizmo));

        public UserJointConstraint Constraint
        {
            get { return (UserJointConstraint) GetValue(ConstraintProperty); }
            set { SetValue(ConstraintProperty, value); }
        }

        public UserJointConstraintGizmo()
        {
        }

        public UserJointConstraintGizmo(Joint joint,
                                        UserJointConstraint constraint
            )
            : base(joint)
        {
            Constraint = constraint;
        }

        /// <summary>
        /// The constructor accepts any Joint, but reading this property throws InvalidCastException
        /// unless that joint is a UserJoint.
        /// </summary>
        public new UserJoint Joint
        {
            get { return (UserJoint) base.Joint; }
        }
    }
}
