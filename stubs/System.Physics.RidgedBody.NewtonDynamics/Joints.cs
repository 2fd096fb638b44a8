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

    /// <summary>
    /// Pivot and axis are dependency properties, so the designer can name the one it changed.
    /// </summary>
    public class HingeJoint : Joint
    {
        public static readonly DependencyProperty PivotPointProperty =
            DependencyProperty.Register("PivotPoint", typeof(Point3D), typeof(HingeJoint));

        public static readonly DependencyProperty AxisProperty =
            DependencyProperty.Register("Axis", typeof(Vector3D), typeof(HingeJoint), new PropertyMetadata(new Vector3D(0, 0, 1)));

        public Point3D PivotPoint
        {
            get { return (Point3D)GetValue(PivotPointProperty); }
            set { SetValue(PivotPointProperty, value); }
        }

        public Vector3D Axis
        {
            get { return (Vector3D)GetValue(AxisProperty); }
            set { SetValue(AxisProperty, value); }
        }
    }

    public class BallSocketJoint : Joint
    {
        public static readonly DependencyProperty PivotPointProperty =
            DependencyProperty.Register("PivotPoint", typeof(Point3D), typeof(BallSocketJoint));

        public static readonly DependencyProperty DirectionProperty =
            DependencyProperty.Register("Direction", typeof(Vector3D), typeof(BallSocketJoint), new PropertyMetadata(new Vector3D(0, 0, 1)));

        public Point3D PivotPoint
        {
            get { return (Point3D)GetValue(PivotPointProperty); }
            set { SetValue(PivotPointProperty, value); }
        }

        public Vector3D Direction
        {
            get { return (Vector3D)GetValue(DirectionProperty); }
            set { SetValue(DirectionProperty, value); }
        }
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
