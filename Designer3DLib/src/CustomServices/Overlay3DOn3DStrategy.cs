/*
 * Layout strategy that computes the transform placing an overlay Visual3D over the target Visual.
 * It starts from Visual's visual-to-world matrix and drops scale when IgnoreScale is set, which is
 * the default. When the overlay is in another viewport, only the translation is moved: it is
 * projected into the body's viewport and mapped back into the overlay parent's space, while
 * rotation is kept. The result therefore lines up on screen with the body. Constructors can also
 * attach extra services to the strategy.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using AttachedServicesLib;
using Designer3DLib.Services;
using WPFLibrary;

namespace Designer3DLib.CustomServices
{
    public class Overlay3DOn3DStrategy : DependencyObject, ILayout3DStrategy
    {
        public static readonly DependencyProperty VisualProperty = DependencyProperty.Register("Visual", typeof(Visual3D), typeof(Overlay3DOn3DStrategy), null);
        public static readonly DependencyProperty IgnoreScaleProperty = DependencyProperty.Register("IgnoreScale", typeof(bool), typeof(Overlay3DOn3DStrategy), new PropertyMetadata(true));

        public Visual3D Visual
        {
            get { return (Visual3D)GetValue(VisualProperty); }
            set { SetValue(VisualProperty, value); }
        }

        public bool IgnoreScale
        {
            get { return (bool)GetValue(IgnoreScaleProperty); }
            set { SetValue(IgnoreScaleProperty, value); }
        }

        public Overlay3DOn3DStrategy()
        {
            
        }

        /// <summary>
        /// Extra services are attached before the properties are set; the overload without
        /// ignoreScale passes true.
        /// </summary>
        public Overlay3DOn3DStrategy(Visual3D visual, bool ignoreScale, params object[] services)
        {
            AttachedServices.AddServices(this, services);
            Visual = visual;
            IgnoreScale = ignoreScale;
        }

        public Overlay3DOn3DStrategy(Visual3D visual, params object[] services)
            : this(visual, true, services)
        {
           
        }

        #region ILayout3DStrategy Members

        /// <summary>
        /// Visual must be set. In the different-viewport case, overlayVisual's visual parent must
        /// be a Visual3D, or the cast below throws.
        /// </summary>
        public Transform3D GetDesiredTransform(Visual3D overlayVisual)
        {
            var bodyViewport = Visual.GetViewport();
            var gizmoViewport = overlayVisual.GetViewport();
            Matrix3D transform;
            if (bodyViewport != gizmoViewport)
            {
                transform = Visual.GetVisualToWorldTransform();
                if (IgnoreScale)
                    MatrixHelper.RemoveMatrixScale(ref transform);
                // The translation is split off here and comes back through the Translate call
                // below, after it has been converted to the overlay's space.
                Vector3D offset = MatrixHelper.RemoveMatrixOffset(ref transform);
                // Append makes the world-to-viewport step run first and the
                // viewport-to-overlay-parent step second, so a world point turns into a point
                // local to the overlay's parent.
                Matrix3D inverseMatrix = bodyViewport.GetWorldToViewportTransform();
                inverseMatrix.Append(((Visual3D)VisualTreeHelper.GetParent(overlayVisual)).GetViewportToVisualTransform());
                offset = (Vector3D) inverseMatrix.Transform((Point3D) offset);
                transform.Translate(offset);
            }
            else
            {
                transform = Visual.GetVisualToWorldTransform();
                if (IgnoreScale)
                    MatrixHelper.RemoveMatrixScale(ref transform);
            }
            return new MatrixTransform3D(transform);
        }

        #endregion
    }
}
