// Stand-in for the WPF helper library (assembly WPFLibrary): callbacks shared by dependency
// property registrations.
using System.Windows;
using System.Windows.Media.Media3D;

namespace WPFLibrary
{
    public static class CommonDependencyPropertyEvents
    {
        /// <summary>
        /// CoerceValueCallback that scales a Vector3D to unit length. A zero vector has no
        /// direction and is kept as it is.
        /// </summary>
        public static object CoerceNormalizeVector3D(DependencyObject d, object value)
        {
            Vector3D vector = (Vector3D)value;
            if (vector.LengthSquared > 0)
                vector.Normalize();
            return vector;
        }
    }
}
