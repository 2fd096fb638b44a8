/*
 * A joint gizmo for a UserJoint that shows the joint's fixed constraints as gizmos of their own.
 * When it is attached to a host, it creates one child gizmo for each FixedLinearConstraint or
 * FixedAngularConstraint and adds it to the host. It records each child in a list. When it is
 * detached with a null host, it removes every recorded child and empties the list.
 */
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Physics.RidgedBody.NewtonDynamics;
using System.Collections.Generic;
using AttachedServicesLib;
using Designer3DLib.Services;

namespace Designer3DLib.Gizmos3D
{
    public class UserJointGizmo :
        JointGizmo,
        IOverlayHostGizmoAttachment
    {
        /// <summary>
        /// Holds the child constraint gizmos created in AttachGizmo, so they can be removed again
        /// on detach.
        /// </summary>
        readonly List<IGizmo3D> _gizmos = new List<IGizmo3D>();

        public UserJointGizmo()
            : base()
        { }
        public UserJointGizmo(UserJoint joint)
            : base(joint)
        { }

        #region Properties
        /// <summary>
        /// Hides the base Joint with a UserJoint view. The getter casts, so a base joint of any
        /// other type throws here.
        /// </summary>
        public new UserJoint Joint
        {
            get { return (UserJoint)base.Joint; }
            set { base.Joint = value; }
        }
        #endregion

        #region IOverlayHostGizmoAttachment Members
        public void AttachGizmo(IOverlayHost host, IGizmo gizmo)
        {
            // A non-null host must be an IOverlay3DHost, because the cast below fails otherwise.
            // Constraints of any other type get no gizmo.
            if (host != null)
            {
                foreach (UserJointConstraint jointConstraint in Joint.Constraints)
                    if (jointConstraint is FixedLinearConstraint)
                    {
                        FixedLinearConstraintGizmo fixedLinearGizmo = new FixedLinearConstraintGizmo(Joint, (FixedLinearConstraint)jointConstraint);
                        ((IOverlay3DHost)host).AddGizmo<FixedLinearConstraintGizmo>(fixedLinearGizmo);
                        _gizmos.Add(fixedLinearGizmo);
                    }
                    else if (jointConstraint is FixedAngularConstraint)
                    {
                        FixedAngularConstraintGizmo fixedAngularConstraintGizmo = new FixedAngularConstraintGizmo(Joint, (FixedAngularConstraint)jointConstraint);
                        ((IOverlay3DHost)host).AddGizmo<FixedAngularConstraintGizmo>(fixedAngularConstraintGizmo);
                        _gizmos.Add(fixedAngularConstraintGizmo);
                    }
            }
            else
            {
                // The host argument is null on this path, so each child is removed through the
                // host it was registered with.
                foreach (IGizmo3D localGizmo in _gizmos)
                    OverlayServices.GetHost(localGizmo).RemoveGizmo(localGizmo);
                _gizmos.Clear();
            }
        }
        #endregion
    }
}
