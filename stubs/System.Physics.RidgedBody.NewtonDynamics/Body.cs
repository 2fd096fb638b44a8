// Stand-in for the dynamics engine: rigid bodies. Their state is read from their visual and from
// the values set on them; nothing steps them, so ApplyForce is never raised.
using System.ComponentModel;
using System.Globalization;
using System.Physics.RidgedBody.NewtonDynamics.Api;
using System.Windows;
using System.Windows.Media.Media3D;

namespace System.Physics.RidgedBody.NewtonDynamics
{
    public delegate void BodyForceEventHandler(Body body, BodyForceEventArgs e);

    /// <summary>
    /// Collects the force and torque that handlers add for one step.
    /// </summary>
    public class BodyForceEventArgs : EventArgs
    {
        internal Vector3D Force { get; private set; }
        internal Vector3D Torque { get; private set; }

        public void AddForce(Vector3D force)
        {
            Force += force;
        }

        public void AddTorque(Vector3D torque)
        {
            Torque += torque;
        }
    }

    [TypeConverter(typeof(BodyConverter))]
    public abstract class Body : DependencyObject
    {
        public static readonly DependencyProperty MassProperty =
            DependencyProperty.Register("Mass", typeof(double), typeof(Body));

        public static readonly DependencyProperty JointProperty =
            DependencyProperty.Register("Joint", typeof(Joint), typeof(Body), new PropertyMetadata(null, OnJointChanged));

        static void OnJointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
                ((Joint)e.OldValue).ChildBody = null;
            if (e.NewValue != null)
                ((Joint)e.NewValue).ChildBody = (Body)d;
        }

        public double Mass
        {
            get { return (double)GetValue(MassProperty); }
            set { SetValue(MassProperty, value); }
        }

        /// <summary>
        /// The joint that ties this body to another; this body is the joint's ChildBody.
        /// </summary>
        public Joint Joint
        {
            get { return (Joint)GetValue(JointProperty); }
            set { SetValue(JointProperty, value); }
        }

        /// <summary>
        /// Set by World.InitialiseBodies; null until then and after the world is disposed.
        /// </summary>
        public World World { get; internal set; }

        public bool AutoPause { get; set; } = true;

        public Vector3D Velocity { get; set; }

        public Vector3D Omega { get; set; }

        public MassMatrix MassMatrix
        {
            get { return new MassMatrix(Mass); }
        }

        public abstract Transform3D Transform { get; }

        /// <summary>
        /// In the body's own frame, before Transform.
        /// </summary>
        public abstract Point3D CenterOfMass { get; }

        public event BodyForceEventHandler ApplyForce;

        /// <summary>
        /// Wakes the body. The stand-in world never steps, so no body falls asleep and there is
        /// nothing to wake.
        /// </summary>
        public void UnPause()
        {
        }
    }

    /// <summary>
    /// A body that moves with a visual; Visual is set when the body is attached with World.Body.
    /// A plain Visual3DBodyBase has no collision shape of its own (markup: World.Body="null").
    /// </summary>
    public class Visual3DBodyBase : Body
    {
        public Visual3D Visual { get; internal set; }

        public override Transform3D Transform
        {
            get { return Visual.Transform; }
        }

        /// <summary>
        /// The centre of the bounds of the visual's geometry; the origin when it has none.
        /// </summary>
        public override Point3D CenterOfMass
        {
            get
            {
                Rect3D bounds = CollisionMaskHelper.GetBounds(GetLocalPoints());
                if (bounds.IsEmpty)
                    return new Point3D();
                return new Point3D(bounds.X + bounds.SizeX / 2, bounds.Y + bounds.SizeY / 2, bounds.Z + bounds.SizeZ / 2);
            }
        }

        /// <summary>
        /// The triangle corners of the visual's meshes, three per triangle, in the body's frame.
        /// </summary>
        internal Point3DCollection GetLocalPoints()
        {
            Point3DCollection points = new Point3DCollection();
            CollisionMaskHelper.AddPoints(Visual, Matrix3D.Identity, points);
            return points;
        }
    }

    public interface IMesh
    {
        Point3DCollection GetPoints();
    }

    /// <summary>
    /// A body whose collision shape is the hull of its visual's mesh.
    /// </summary>
    public class ConvexBody3D : Visual3DBodyBase, IMesh
    {
        public Point3DCollection GetPoints()
        {
            return GetLocalPoints();
        }
    }

    public class TerrainBody3D : Visual3DBodyBase
    {
    }

    /// <summary>
    /// Lets markup write World.Body="null" for a body without a collision shape.
    /// </summary>
    public class BodyConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if ("null".Equals(value))
                return new Visual3DBodyBase();
            return base.ConvertFrom(context, culture, value);
        }
    }
}
