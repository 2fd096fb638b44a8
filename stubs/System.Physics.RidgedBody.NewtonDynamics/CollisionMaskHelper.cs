// Stand-in for the dynamics engine: geometry helpers. Bounds and points are read from the meshes of
// the visuals, with the model and visual transforms applied.
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace System.Physics.RidgedBody.NewtonDynamics
{
    /// <summary>
    /// Holds the lowest corner of a box, the only part its callers read.
    /// </summary>
    public struct BoundingBox
    {
        public BoundingBox(Point3D min)
        {
            Min = min;
        }

        public Point3D Min { get; }
    }

    public static class CollisionMaskHelper
    {
        /// <summary>
        /// The box round the geometry of the visuals, in the space they are placed in (the world,
        /// for a viewport's children). With no geometry, the box sits at the origin.
        /// </summary>
        public static BoundingBox GetBoundingBox(Visual3DCollection visuals)
        {
            Point3DCollection points = new Point3DCollection();
            foreach (Visual3D visual in visuals)
                AddPoints(visual, visual.Transform.Value, points);

            Rect3D bounds = GetBounds(points);
            return new BoundingBox(bounds.IsEmpty ? new Point3D() : bounds.Location);
        }

        internal static Rect3D GetBounds(Point3DCollection points)
        {
            Rect3D bounds = Rect3D.Empty;
            foreach (Point3D point in points)
                bounds.Union(point);
            return bounds;
        }

        /// <summary>
        /// Adds the triangle corners of the visual's meshes and of its children's, three per
        /// triangle, taken through matrix (which excludes the visual's own transform).
        /// </summary>
        internal static void AddPoints(Visual3D visual, Matrix3D matrix, Point3DCollection points)
        {
            ModelVisual3D modelVisual = visual as ModelVisual3D;
            if (modelVisual != null && modelVisual.Content != null)
                AddPoints(modelVisual.Content, matrix, points);

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++)
            {
                Visual3D child = (Visual3D)VisualTreeHelper.GetChild(visual, i);
                AddPoints(child, child.Transform.Value * matrix, points);
            }
        }

        static void AddPoints(Model3D model, Matrix3D matrix, Point3DCollection points)
        {
            matrix = model.Transform.Value * matrix;

            Model3DGroup group = model as Model3DGroup;
            if (group != null)
            {
                foreach (Model3D child in group.Children)
                    AddPoints(child, matrix, points);
                return;
            }

            GeometryModel3D geometryModel = model as GeometryModel3D;
            MeshGeometry3D mesh = geometryModel == null ? null : geometryModel.Geometry as MeshGeometry3D;
            if (mesh == null)
                return;

            // Without indices the positions are taken three at a time, as WPF draws them.
            if (mesh.TriangleIndices.Count > 0)
                foreach (int index in mesh.TriangleIndices)
                    points.Add(matrix.Transform(mesh.Positions[index]));
            else
                foreach (Point3D position in mesh.Positions)
                    points.Add(matrix.Transform(position));
        }
    }

    public static class BodyHelper
    {
        /// <summary>
        /// The body of the visual, or else of the nearest visual above it that has one; null when
        /// none has.
        /// </summary>
        public static Body GetBodyInherited(this Visual3D visual)
        {
            for (DependencyObject current = visual; current is Visual3D; current = VisualTreeHelper.GetParent(current))
            {
                Body body = World.GetBody((Visual3D)current);
                if (body != null)
                    return body;
            }
            return null;
        }
    }
}
