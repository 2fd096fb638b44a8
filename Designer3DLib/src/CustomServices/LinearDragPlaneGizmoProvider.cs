/*
 * Hands out interactive drag surfaces. Each GetService call builds a new LinearDragPlaneGizmo3D
 * along Direction and, when Visual is a ModelVisual3D, adds it as that visual's child so it
 * appears in the scene.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using AttachedServicesLib;
using Designer3DLib.Gizmos3D;
using Designer3DLib.Services;
using WPFLibrary;

namespace Designer3DLib.CustomServices
{
    public class LinearDragPlaneGizmoProvider : DependencyObject, IProviderService<IInteractiveSurface3D>
    {
        public static readonly DependencyProperty VisualProperty = DependencyProperty.Register("Visual", typeof(Visual3D), typeof(LinearDragPlaneGizmoProvider));
        /// <summary>
        /// The coerce callback runs on every assignment, so the stored Direction is the normalized
        /// form of whatever is set.
        /// </summary>
        public static readonly DependencyProperty DirectionProperty = DependencyProperty.Register("Direction", typeof(Vector3D), typeof(LinearDragPlaneGizmoProvider), new PropertyMetadata(default(Vector3D), null, CommonDependencyPropertyEvents.CoerceNormalizeVector3D));

        public Visual3D Visual
        {
            get { return (Visual3D)GetValue(VisualProperty); }
            set { SetValue(VisualProperty, value); }
        }

        public Vector3D Direction
        {
            get { return (Vector3D)GetValue(DirectionProperty); }
            set { SetValue(DirectionProperty, value); }
        }

        public IInteractiveSurface3D GetService(object objectRequestingService)
        {
            // A new gizmo is made on every call. When Visual is not a ModelVisual3D, it is
            // returned without a parent.
            var gizmo = new LinearDragPlaneGizmo3D(Direction);
            var modelVisual = Visual as ModelVisual3D;
            if(modelVisual != null)
                modelVisual.Children.Add(gizmo);
            return gizmo;
        }
    }
}
