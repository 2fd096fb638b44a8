// Stand-in for the WPF helper library (assembly WPFLibrary): a flat square primitive.
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace WPFLibrary.Primitives3D
{
    /// <summary>
    /// A square from (-1, -1) to (1, 1) in the XY plane, its front face towards +Z.
    /// </summary>
    public class PlaneVisual3D : PrimitiveVisual3D
    {
        private static readonly MeshGeometry3D Plane = CreatePlane();

        public PlaneVisual3D()
        {
            SetGeometry(Plane);
        }

        private static MeshGeometry3D CreatePlane()
        {
            MeshGeometry3D mesh = new MeshGeometry3D
            {
                Positions = new Point3DCollection { new Point3D(-1, -1, 0), new Point3D(1, -1, 0), new Point3D(1, 1, 0), new Point3D(-1, 1, 0) },
                TextureCoordinates = new PointCollection { new Point(0, 1), new Point(1, 1), new Point(1, 0), new Point(0, 0) },
                TriangleIndices = new Int32Collection { 0, 1, 2, 0, 2, 3 }
            };
            mesh.Freeze();
            return mesh;
        }
    }
}
