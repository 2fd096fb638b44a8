/*
 * 3D gizmo for a hinge joint that keeps its transform aligned with the hinge's pivot point and
 * axis. It also provides both a 2D manipulator control and an info panel bound to the joint.
 */
namespace Designer3DLib.Gizmos3D
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Media3D;
    using AttachedServicesLib;
    using Designer3DLib.Services;
    using System.Physics.RidgedBody.NewtonDynamics;

	/// <summary>
	/// Interaction logic for HingeJointGizmo.xaml
	/// </summary>
    public partial class HingeJointGizmo : JointGizmo, IProviderService<IGizmo>, IProviderService<IInfoPanel>
    {
        public HingeJointGizmo(HingeJoint joint)
            : base(joint)
        {
            InitializeComponent();
        }

        public override void Refresh()
        {
            base.Refresh();
            HingeJoint hingeJoint = (HingeJoint)Joint;

            Matrix3D matrix = WPFLibrary.MatrixHelper.CreateZDirectionMatrix(hingeJoint.PivotPoint, hingeJoint.Axis);
            // A new transform is assigned only when the matrix differs, so unchanged refreshes set
            // nothing.
            if (Transform.Value != matrix) Transform = new MatrixTransform3D(matrix);
        }


        #region IProviderService<IGizmo> Members

        /// <summary>
        /// Each request builds a fresh manipulator control.
        /// </summary>
        IGizmo IProviderService<IGizmo>.GetService(object objectRequestingService)
        {
            return new Designer3DLib.Gizmos.MultiManipulatorControl();
        }

        #endregion

        #region IProviderService<IInfoPanel> Members

        /// <summary>
        /// This public GetService is the IInfoPanel implementation; each call creates a new panel.
        /// </summary>
        public IInfoPanel GetService(object objectRequestingService)
        {
            return new HidgeJointInfoPanel((HingeJoint)Joint);
        }

        #endregion
    }
}
