/*
 * Base for 3D gizmos that turn pointer positions into world points. Its hit test claims visuals
 * under this gizmo, and Init accepts every contact. GetWorldPosition ray-casts the screen point
 * against this visual and converts the hit into world coordinates. Subclasses draw through the
 * Line and Plane parts created by the XAML.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using Designer3DLib.Services;
using WPFLibrary;
using WPFLibrary.Primitives3D;
using VisualTreeHelper = System.Windows.Media.VisualTreeHelper;

namespace Designer3DLib.Gizmos3D
{
    /// <summary>
    /// A gizmo, so a drag adds it to the overlay, which refreshes it with the camera.
    /// </summary>
    public abstract partial class DragPlaneGizmo3DBase : CompoundVisual3D, IInteractiveSurface3D, IInteractive3D, IGizmo3D
    {
        #region IInteractive3D Members

        /// <summary>
        /// This gizmo is the only candidate parent handed to IsParent.
        /// </summary>
        Visual3D IInteractive3D.HitTest(Visual3D visual)
        {
            return Viewport3DHelper.IsParent(visual, new[] { this });
        }

        Cursor IInteractive3D.Cursor
        {
            get { return null; }
        }

        #endregion
        #region Properties
        protected ScreenSpaceLines3D Line { get { return _line; } }

        protected PlaneVisual3D Plane { get { return _plane; } }

        #endregion
        public DragPlaneGizmo3DBase()
        {
            InitializeComponent();

        }

        public bool Init(ContactPoint3D contactPoint)
        {
            return true;
        }

        /// <summary>
        /// Returns null when the ray misses. Otherwise the hit point is moved from the hit visual's
        /// local space to world space.
        /// </summary>
        public Point3D? GetWorldPosition(Point controllerPoint)
        {
            RayMeshGeometry3DHitTestResult hitTestResult = Viewport3DHelper.HitTest<RayMeshGeometry3DHitTestResult>(this, true, controllerPoint);
            if (hitTestResult != null)
                return hitTestResult.VisualHit.GetVisualToWorldTransform().Transform(hitTestResult.PointHit);
            return null;
        }
    }
}
