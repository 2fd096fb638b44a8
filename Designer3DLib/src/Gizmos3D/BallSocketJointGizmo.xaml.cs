using System.Windows.Media.Media3D;
using AttachedServicesLib;
using Designer3DLib.Gizmos;
using System.Physics.RidgedBody.NewtonDynamics;
using WPFLibrary;
using WPFLibrary.Primitives3D;

namespace Designer3DLib.Gizmos3D
{
	public partial class BallSocketJointGizmo : IProviderService<IGizmo>
	{
	    private ScreenSpaceLines3D _line;


        public BallSocketJointGizmo(Joint joint)
            : base(joint)
        {
            InitializeComponent();
        }

        public override void Refresh()
        {
            base.Refresh();

            // Refresh throws InvalidCastException if the joint given to the constructor is not a
            // BallSocketJoint.
            var ballSocketJoint = (BallSocketJoint)Joint;
            // Set my Transform
            Matrix3D transform = MatrixHelper.CreateZDirectionMatrix(
                ballSocketJoint.PivotPoint, ballSocketJoint.Direction);
            Transform = new MatrixTransform3D(transform);
            // The line is created once and then cleared and redrawn on each Refresh, so segments
            // do not build up.
            if (_line == null)
            {
                _line = new ScreenSpaceLines3D();
                CompoundVisual3D.SetMaterialShared(_line, false);
                Children.Add(_line);
            }
            _line.Clear();
            _line.AddLine(new Point3D(0, 0, 0), new Point3D(0, 0, 4));
        }

        #region IProviderService<IGizmo> Members

        IGizmo IProviderService<IGizmo>.GetService(object objectRequestingService)
        {
            return new Designer3DLib.Gizmos.MultiManipulatorControl();
        }

        #endregion
    }
}
