// Stand-in for the dynamics engine: joints, set on a body with Body.Joint. They only hold their
// settings; nothing solves them.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Media3D;

namespace System.Physics.RidgedBody.NewtonDynamics
{
    public abstract class Joint : DependencyObject
    {
        /// <summary>
        /// The body whose Joint this is.
        /// </summary>
        public Body ChildBody { get; internal set; }
    }

    public class HingeJoint : Joint
    {
        public Point3D PivotPoint { get; set; }

        public Vector3D Axis { get; set; } = new Vector3D(0, 0, 1);
    }

    public class BallSocketJoint : Joint
    {
        public Point3D PivotPoint { get; set; }

        public Vector3D Direction { get; set; } = new Vector3D(0, 0, 1);
    }

    public class SliderJoint : Joint
    {
    }

    public class UniversalJoint : Joint
    {
    }

    /// <summary>
    /// A joint made of the constraints listed as its content in markup.
    /// </summary>
    [ContentProperty("Constraints")]
    public class UserJoint : Joint
    {
        public Collection<UserJointConstraint> Constraints { get; } = new Collection<UserJointConstraint>();

        public double MaxForce { get; set; }
    }
}
