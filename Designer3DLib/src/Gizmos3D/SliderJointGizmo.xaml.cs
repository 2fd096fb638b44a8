/*
 * Code-behind for a gizmo over a SliderJoint. It passes the joint to the base constructor and then
 * loads the XAML content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Timers;
using System.Physics.RidgedBody.NewtonDynamics;

namespace Designer3DLib.Gizmos3D
{
    // Interaction logic for SliderJointGizmo.xaml
    public partial class SliderJointGizmo
    {
        public SliderJointGizmo(SliderJoint joint)
            : base(joint)
        {
            InitializeComponent();
        }
    }
}
