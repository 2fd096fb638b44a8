// Stand-in for the dynamics engine's helpers: building transforms.
using System.Windows.Media.Media3D;

namespace System.Physics.Helpers
{
    public static class Transform3DHelper
    {
        /// <summary>
        /// Scales evenly by scale, then moves by translate.
        /// </summary>
        public static Transform3DGroup CreateTransformTSGroup(Vector3D translate, double scale)
        {
            Transform3DGroup group = new Transform3DGroup();
            group.Children.Add(new ScaleTransform3D(scale, scale, scale));
            group.Children.Add(new TranslateTransform3D(translate));
            return group;
        }
    }
}
