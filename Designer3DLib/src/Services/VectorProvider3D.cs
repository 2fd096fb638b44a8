/*
 * A Vector3D position provider. It differs from the point version only in how it transforms
 * values.
 */
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace Designer3DLib.Services
{
    public class VectorProvider3D : PositionProvider3D<Vector3D>
    {
        public VectorProvider3D(Viewport3D viewport, Point3D viewportPoint, Vector3D worldPosition)
            : base(viewport, viewportPoint, worldPosition)
        { }

        public VectorProvider3D(Viewport3D viewport, Vector3D worldPosition)
            : base(viewport, worldPosition)
        { }

        public VectorProvider3D(Visual3D visual, Vector3D localPosition)
            : base(visual, localPosition)
        { }

        /// <summary>
        /// Matrix3D.Transform on a vector ignores translation. For example, with a translation of
        /// (10,0,0), the vector (1,0,0) stays (1,0,0).
        /// </summary>
        protected override Vector3D Transform(Matrix3D matrix, Vector3D position)
        {
            return matrix.Transform(position);
        }

        /// <summary>
        /// Casting to a point brings translation back in, so the same example yields (11,0,0).
        /// </summary>
        protected override Point3D TransformPoint3D(Matrix3D matrix, Vector3D position)
        {
            return matrix.Transform((Point3D)position);
        }
    }
}
