/*
 * An interactive surface that accepts every contact and maps a controller point straight onto the
 * plane z = 0.
 */
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using Designer3DLib.Services;
using System.Windows;

namespace Designer3DLib.CustomServices
{
    public class ViewportInteractiveSurface : DependencyObject, IInteractiveSurface3D
    {
        #region IInteractionSurface3D Members

        public bool Init(ContactPoint3D contactPoint)
        {
            return true;
        }

        public Point3D? GetWorldPosition(Point controllerPoint)
        {
            // Never returns null. For example, (3, 4) becomes (3, 4, 0).
            return new Point3D(controllerPoint.X, controllerPoint.Y, 0.0);
        }

        #endregion
    }
}
