/*
 * A Point3D position provider bound to a Viewport3D. Its operators add or subtract other providers
 * or raw vectors. Each result is a new provider that keeps the left operand's viewport and world
 * position math. Operators that take two providers require the same Viewport3D instance and throw
 * ArgumentException otherwise. The transform overrides use Matrix3D point transforms, so
 * translation is applied.
 */
using System;
using System.Windows.Media.Media3D;
using System.Windows.Controls;

namespace Designer3DLib.Services
{
    public class PointProvider3D : PositionProvider3D<Point3D>
    {
        /// <summary>
        /// The right point is treated as an offset from the origin. For example, (1,2,3) + (4,5,6)
        /// gives (5,7,9).
        /// </summary>
        public static PointProvider3D operator +(PointProvider3D left, PointProvider3D right)
        {
            if (left.Viewport != right.Viewport)
                throw new ArgumentException(Designer3DLib.Resources.Exceptions.ViewportsMustBeSame);

            return new PointProvider3D(left.Viewport, left.WorldPosition + (Vector3D)right.WorldPosition);
        }

        public static PointProvider3D operator +(PointProvider3D left, VectorProvider3D right)
        {
            if (left.Viewport != right.Viewport)
                throw new ArgumentException(Designer3DLib.Resources.Exceptions.ViewportsMustBeSame);

            return new PointProvider3D(left.Viewport, left.WorldPosition + right.WorldPosition);
        }

        /// <summary>
        /// Raw vectors carry no viewport, so no viewport check is made here.
        /// </summary>
        public static PointProvider3D operator +(PointProvider3D left, Vector3D right)
        {
            return new PointProvider3D(left.Viewport, left.WorldPosition + right);
        }


        /// <summary>
        /// The result is still a point provider, not a vector. For example, (5,7,9) - (4,5,6) gives
        /// (1,2,3).
        /// </summary>
        public static PointProvider3D operator -(PointProvider3D left, PointProvider3D right)
        {
            if (left.Viewport != right.Viewport)
                throw new ArgumentException(Designer3DLib.Resources.Exceptions.ViewportsMustBeSame);

            return new PointProvider3D(left.Viewport, left.WorldPosition - (Vector3D)right.WorldPosition);
        }

        public static PointProvider3D operator -(PointProvider3D left, VectorProvider3D right)
        {
            if (left.Viewport != right.Viewport)
                throw new ArgumentException(Designer3DLib.Resources.Exceptions.ViewportsMustBeSame);

            return new PointProvider3D(left.Viewport, left.WorldPosition - right.WorldPosition);
        }

        public static PointProvider3D operator -(PointProvider3D left, Vector3D right)
        {
            return new PointProvider3D(left.Viewport, left.WorldPosition - right);
        }

        public PointProvider3D(Viewport3D viewport, Point3D viewportPoint, Point3D worldPosition): base(viewport, viewportPoint, worldPosition)
        { }

        public PointProvider3D(Viewport3D viewport, Point3D worldPosition)
            : base(viewport, worldPosition)
        { }

        public PointProvider3D(Visual3D visual, Point3D localPosition)
            : base(visual, localPosition)
        { }

        /// <summary>
        /// A Point3D transform includes the matrix's translation.
        /// </summary>
        protected override Point3D Transform(Matrix3D matrix, Point3D position)
        {
            return matrix.Transform(position);
        }

        protected override Point3D TransformPoint3D(Matrix3D matrix, Point3D position)
        {
            return matrix.Transform(position);
        }
    }
}
