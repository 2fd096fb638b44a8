// Stand-in for the WPF helper library (assembly WPFLibrary): extension methods on the 3D types.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace WPFLibrary
{
    public static class Media3DExtensions
    {
        private const double Tolerance = 1e-6;

        public static Point ToPointXY(this Point3D point)
        {
            return new Point(point.X, point.Y);
        }

        public static Vector ToVectorXY(this Point3D point)
        {
            return new Vector(point.X, point.Y);
        }

        /// <summary>
        /// True when the two vectors differ by less than 1e-6 in length.
        /// </summary>
        public static bool AlmostEquals(this Vector3D vector, Vector3D other)
        {
            return (vector - other).Length < Tolerance;
        }

        /// <summary>
        /// True when the two points lie less than 1e-6 apart.
        /// </summary>
        public static bool AlmostEquals(this Point3D point, Point3D other)
        {
            return (point - other).Length < Tolerance;
        }

        /// <summary>
        /// A transform that applies transform first and then next.
        /// </summary>
        public static Transform3D Append(this Transform3D transform, Transform3D next)
        {
            return new MatrixTransform3D(transform.Value * next.Value);
        }

        /// <summary>
        /// The translation part of the matrix, as the point the origin is moved to.
        /// </summary>
        public static Point3D GetOffset(this Matrix3D matrix)
        {
            return new Point3D(matrix.OffsetX, matrix.OffsetY, matrix.OffsetZ);
        }

        /// <summary>
        /// The mesh positions of the visual's content in the visual's own space (its own Transform
        /// not applied). With includeChildren the child visuals' positions are added too, through
        /// their transforms.
        /// </summary>
        public static IEnumerable<Point3D> GetVisualPoints(this Visual3D visual, bool includeChildren)
        {
            List<Point3D> points = new List<Point3D>();
            AddVisualPoints(visual, Matrix3D.Identity, includeChildren, points);
            return points;
        }

        private static void AddVisualPoints(Visual3D visual, Matrix3D transform, bool includeChildren, List<Point3D> points)
        {
            ModelVisual3D modelVisual = visual as ModelVisual3D;
            if (modelVisual != null && modelVisual.Content != null)
                AddModelPoints(modelVisual.Content, transform, points);
            if (!includeChildren)
                return;
            for (int i = 0, count = VisualTreeHelper.GetChildrenCount(visual); i < count; i++)
            {
                Visual3D child = VisualTreeHelper.GetChild(visual, i) as Visual3D;
                if (child != null)
                    AddVisualPoints(child, child.Transform == null ? transform : child.Transform.Value * transform, true, points);
            }
        }

        private static void AddModelPoints(Model3D model, Matrix3D transform, List<Point3D> points)
        {
            if (model.Transform != null)
                transform = model.Transform.Value * transform;
            Model3DGroup group = model as Model3DGroup;
            if (group != null)
            {
                foreach (Model3D child in group.Children)
                    AddModelPoints(child, transform, points);
                return;
            }
            GeometryModel3D geometryModel = model as GeometryModel3D;
            MeshGeometry3D mesh = geometryModel == null ? null : geometryModel.Geometry as MeshGeometry3D;
            if (mesh != null)
            {
                foreach (Point3D point in mesh.Positions)
                    points.Add(transform.Transform(point));
            }
        }
    }
}
