/*
 * Builds a joint gizmo for a universal joint from its XAML, with the material, placement and
 * hit-testing of JointGizmo.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace Designer3DLib.Gizmos3D
{
	/// <summary>
	/// Interaction logic for UniversalJointGizmo.xaml
	/// </summary>
	public partial class UniversalJointGizmo : JointGizmo
	{
		public UniversalJointGizmo(System.Physics.RidgedBody.NewtonDynamics.UniversalJoint joint)
			: base(joint)
		{
			InitializeComponent();
		}
	}
}
