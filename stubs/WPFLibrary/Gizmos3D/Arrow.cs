// Stand-in for the WPF helper library (assembly WPFLibrary): an arrow primitive.
using System.Windows.Media.Media3D;
using WPFLibrary.Primitives3D;

namespace WPFLibrary.Gizmos3D
{
    /// <summary>
    /// An arrow of length 1 from the origin along +Z: a square shaft and a pyramid head. It takes
    /// its material like any primitive.
    /// </summary>
    public class Arrow : PrimitiveVisual3D
    {
        private const double ShaftHalfWidth = 0.025;
        private const double HeadHalfWidth = 0.075;
        private const double HeadStart = 0.8;

        private static readonly MeshGeometry3D Mesh = CreateArrow();

        public Arrow()
        {
            SetGeometry(Mesh);
        }

        private static MeshGeometry3D CreateArrow()
        {
            MeshGeometry3D mesh = new MeshGeometry3D();
            int shaftBottom = AddSquare(mesh, 0, ShaftHalfWidth);
            int shaftTop = AddSquare(mesh, HeadStart, ShaftHalfWidth);
            int headBase = AddSquare(mesh, HeadStart, HeadHalfWidth);
            int tip = mesh.Positions.Count;
            mesh.Positions.Add(new Point3D(0, 0, 1));
            for (int i = 0; i < 4; i++)
            {
                int j = (i + 1) % 4;
                AddTriangle(mesh, shaftBottom + i, shaftBottom + j, shaftTop + j);
                AddTriangle(mesh, shaftBottom + i, shaftTop + j, shaftTop + i);
                AddTriangle(mesh, headBase + i, headBase + j, tip);
            }
            // The end of the shaft and the underside of the head face -Z.
            AddTriangle(mesh, shaftBottom, shaftBottom + 3, shaftBottom + 2);
            AddTriangle(mesh, shaftBottom, shaftBottom + 2, shaftBottom + 1);
            AddTriangle(mesh, headBase, headBase + 3, headBase + 2);
            AddTriangle(mesh, headBase, headBase + 2, headBase + 1);
            mesh.Freeze();
            return mesh;
        }

        /// <summary>
        /// Adds the corners of a square around the Z axis at height z, counter-clockwise seen from
        /// +Z, and returns the index of the first.
        /// </summary>
        private static int AddSquare(MeshGeometry3D mesh, double z, double halfWidth)
        {
            int index = mesh.Positions.Count;
            mesh.Positions.Add(new Point3D(-halfWidth, -halfWidth, z));
            mesh.Positions.Add(new Point3D(halfWidth, -halfWidth, z));
            mesh.Positions.Add(new Point3D(halfWidth, halfWidth, z));
            mesh.Positions.Add(new Point3D(-halfWidth, halfWidth, z));
            return index;
        }

        private static void AddTriangle(MeshGeometry3D mesh, int a, int b, int c)
        {
            mesh.TriangleIndices.Add(a);
            mesh.TriangleIndices.Add(b);
            mesh.TriangleIndices.Add(c);
        }
    }
}
