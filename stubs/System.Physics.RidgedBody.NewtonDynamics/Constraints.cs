// Stand-in for the dynamics engine: the constraints of a UserJoint. They only hold their settings;
// nothing solves them, so Force keeps the value it was given.
using System.Windows;
using System.Windows.Media.Media3D;

namespace System.Physics.RidgedBody.NewtonDynamics
{
    public abstract class UserJointConstraint : DependencyObject
    {
    }

    public class FixedLinearConstraint : UserJointConstraint
    {
        /// <summary>
        /// Also backs FixedAngularConstraint.Direction, so one binding works on both.
        /// </summary>
        public static readonly DependencyProperty DirectionProperty =
            DependencyProperty.Register("Direction", typeof(Vector3D), typeof(FixedLinearConstraint), new PropertyMetadata(new Vector3D(0, 0, 1)));

        public Vector3D Direction
        {
            get { return (Vector3D)GetValue(DirectionProperty); }
            set { SetValue(DirectionProperty, value); }
        }

        public static readonly DependencyProperty PivotPointProperty =
            DependencyProperty.Register("PivotPoint", typeof(Point3D), typeof(FixedLinearConstraint));

        public Point3D PivotPoint
        {
            get { return (Point3D)GetValue(PivotPointProperty); }
            set { SetValue(PivotPointProperty, value); }
        }

        public double MaxForce { get; set; }

        public double Force { get; set; }
    }

    public class FixedAngularConstraint : UserJointConstraint
    {
        /// <summary>
        /// The same property as FixedLinearConstraint.DirectionProperty, so that name also finds it
        /// here.
        /// </summary>
        public static readonly DependencyProperty DirectionProperty =
            FixedLinearConstraint.DirectionProperty.AddOwner(typeof(FixedAngularConstraint));

        public Vector3D Direction
        {
            get { return (Vector3D)GetValue(DirectionProperty); }
            set { SetValue(DirectionProperty, value); }
        }
    }

    public class LinearRowConstraint : UserJointConstraint
    {
    }

    public class AngularRowConstraint : UserJointConstraint
    {
    }
}
