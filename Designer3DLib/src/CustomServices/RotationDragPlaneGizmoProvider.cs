/*
 * Supplies a rotation handle as an interactive 3D surface. Each GetService call builds a new
 * RotationPlaneGizmo3D ring of radius 0.7 for the current Axis and turns it to match that axis.
 * When Visual is a ModelVisual3D, the ring is also added to its children. Axis defaults to Z, and
 * its coerce callback is CommonDependencyPropertyEvents.CoerceNormalizeVector3D.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using AttachedServicesLib;
using Designer3DLib.Gizmos3D;
using WPFLibrary;

namespace Designer3DLib.CustomServices
{
    public class RotationDragPlaneGizmoProvider : DependencyObject, IProviderService<Services.IInteractiveSurface3D>
    {
        // Visual Dependency Property

        #region Visual Dependency Property

        public static readonly DependencyProperty VisualProperty =
            DependencyProperty.Register("Visual",
                typeof (Visual3D),
                typeof (RotationDragPlaneGizmoProvider));

        #endregion

        // Axis Dependency Property

        #region Axis Dependency Property

        public static readonly DependencyProperty AxisProperty =
            DependencyProperty.Register("Axis",
                typeof (Vector3D),
                typeof (RotationDragPlaneGizmoProvider),
                new PropertyMetadata(MatrixHelper.ZAxis, null, CommonDependencyPropertyEvents.CoerceNormalizeVector3D));

        #endregion



        /// <summary>
        /// The parent that receives each new gizmo; it must be a ModelVisual3D for the gizmo to be
        /// added.
        /// </summary>
        public Visual3D Visual
        {
            get { return (Visual3D) GetValue(VisualProperty); }
            set { SetValue(VisualProperty, value); }
        }
        public Vector3D Axis
        {
            get { return (Vector3D) GetValue(AxisProperty); }
            set { SetValue(AxisProperty, value); }
        }
        #region IProviderService<IInteractiveSurface3D> Members

        /// <summary>
        /// A fresh gizmo is created on every call; an earlier one is left where it was.
        /// </summary>
        public Services.IInteractiveSurface3D GetService(object objectRequestingService)
        {

            var gizmo = new RotationPlaneGizmo3D(Axis, 0.7);
            // Skipped for Z because the circle already lies in the XY plane; other axes get the
            // rotation that turns Z onto the axis, so the ring stands perpendicular to it.
            if (Axis != MatrixHelper.ZAxis)
                gizmo.Transform = new RotateTransform3D(new QuaternionRotation3D(new Quaternion(Vector3D.CrossProduct(MatrixHelper.ZAxis, Axis), Vector3D.AngleBetween(MatrixHelper.ZAxis, Axis))));
            // When Visual is null or another Visual3D type, the gizmo is returned without being
            // placed in any visual tree.
            var modelVisual3D = Visual as ModelVisual3D;
            if (modelVisual3D != null)
                modelVisual3D.Children.Add(gizmo);
            return gizmo;
        }

        #endregion
    }
}
