// Stand-in for the WPF helper library (assembly WPFLibrary): small 3D maths helpers.
using System;
using System.Windows.Media.Media3D;

namespace WPFLibrary
{
    public static class Math3D
    {
        /// <summary>
        /// Unit normal of the corner at points[1] formed with points[0] and points[2]:
        /// (points[0] - points[1]) x (points[2] - points[1]). For the corners (b, a, c) of a triangle
        /// (a, b, c) wound counter-clockwise this is the normal of its front face.
        /// </summary>
        public static Vector3D Normal(Vector3D[] points)
        {
            Vector3D normal = Vector3D.CrossProduct(points[0] - points[1], points[2] - points[1]);
            normal.Normalize();
            return normal;
        }

        public static double RadiansToDegrees(double radians)
        {
            return radians * 180 / Math.PI;
        }

        /// <summary>
        /// The vector turned by the rotation.
        /// </summary>
        public static Vector3D Transform(Quaternion rotation, Vector3D vector)
        {
            Matrix3D matrix = Matrix3D.Identity;
            matrix.Rotate(rotation);
            return matrix.Transform(vector);
        }
    }
}
