/*
 * Zooms a projection camera by sliding its position along its look direction as the mouse moves
 * vertically.
 */
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using Designer3DLib.Services;
using System.Windows;

namespace Designer3DLib.CustomServices
{
    public class ViewportCameraZoomEffector : ViewportAttachedCameraEffector
    {
        #region Override methods of ViewportAttachedCameraEffector
        protected override void OnUpdateCamera(Viewport3D viewport, ProjectionCamera camera, Vector mouseDelta)
        {
            // The step is LookDirection scaled by -Y/25, so it grows with LookDirection's length.
            // A delta.Y of 50 moves the camera back two LookDirection lengths.
            camera.Position = camera.Position + camera.LookDirection * -(mouseDelta.Y / 25.0f);
        }
        #endregion
    }
}
