// Stand-in for the WPF helper library (assembly WPFLibrary): line segments drawn in 3D. Each
// segment is two crossed strips of a fixed width in the visual's own space; the width does not
// follow the camera.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace WPFLibrary.Primitives3D
{
    /// <summary>
    /// Color sets the Material, a diffuse material of that colour.
    /// </summary>
    public class ScreenSpaceLines3D : PrimitiveVisual3D
    {
        private const double LineWidth = 0.02;

        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(Color), typeof(ScreenSpaceLines3D), new PropertyMetadata(Colors.White, OnColorChanged));

        private readonly MeshGeometry3D _mesh = new MeshGeometry3D();

        public ScreenSpaceLines3D()
        {
            Material = new DiffuseMaterial(new SolidColorBrush(Color));
            SetGeometry(_mesh);
        }

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        private static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // ColorProperty is also added to other owner types, which have no material to set.
            ScreenSpaceLines3D lines = d as ScreenSpaceLines3D;
            if (lines != null)
                lines.Material = new DiffuseMaterial(new SolidColorBrush((Color)e.NewValue));
        }

        public void Clear()
        {
            _mesh.TriangleIndices.Clear();
            _mesh.Positions.Clear();
        }

        /// <summary>
        /// Adds the segment from start to end; a segment of zero length draws nothing.
        /// </summary>
        public void AddLine(Point3D start, Point3D end)
        {
            Vector3D direction = end - start;
            if (direction.LengthSquared == 0)
                return;
            // Crossed with the axis it is furthest from, so the cross product is never zero.
            Vector3D side = Vector3D.CrossProduct(direction, Math.Abs(direction.Z) > Math.Abs(direction.X) ? new Vector3D(1, 0, 0) : new Vector3D(0, 0, 1));
            Vector3D otherSide = Vector3D.CrossProduct(direction, side);
            AddStrip(start, end, side);
            AddStrip(start, end, otherSide);
        }

        /// <summary>
        /// Clears the lines, then draws the edges of the triangles given as three points each, as
        /// IMesh-style point lists hold them.
        /// </summary>
        public void MakeWireframe(IList<Point3D> points)
        {
            Clear();
            for (int i = 0; i + 2 < points.Count; i += 3)
            {
                AddLine(points[i], points[i + 1]);
                AddLine(points[i + 1], points[i + 2]);
                AddLine(points[i + 2], points[i]);
            }
        }

        /// <summary>
        /// A strip of LineWidth along the segment, with triangles wound both ways so it shows from
        /// either side.
        /// </summary>
        private void AddStrip(Point3D start, Point3D end, Vector3D side)
        {
            side.Normalize();
            side *= LineWidth / 2;
            int index = _mesh.Positions.Count;
            _mesh.Positions.Add(start - side);
            _mesh.Positions.Add(start + side);
            _mesh.Positions.Add(end + side);
            _mesh.Positions.Add(end - side);
            foreach (int corner in new[] { 0, 1, 2, 0, 2, 3, 0, 2, 1, 0, 3, 2 })
                _mesh.TriangleIndices.Add(index + corner);
        }
    }

    public static class ScreenSpaceLines3DHelper
    {
        /// <summary>
        /// Adds a circle of the given radius around centre in the XY plane, as segments lines.
        /// </summary>
        public static void AddCirle(ScreenSpaceLines3D lines, Point3D centre, double radius, int segments)
        {
            Point3D previous = new Point3D(centre.X + radius, centre.Y, centre.Z);
            for (int i = 1; i <= segments; i++)
            {
                double angle = 2 * Math.PI * i / segments;
                Point3D next = new Point3D(centre.X + radius * Math.Cos(angle), centre.Y + radius * Math.Sin(angle), centre.Z);
                lines.AddLine(previous, next);
                previous = next;
            }
        }
    }
}
