/*
 * 2D control wrapping a MultiManipulatorGizmo 3D visual. It keeps the template's move gizmo pinned
 * to the screen position of that visual's origin and places the controls panel below it. The
 * overlay host calls Refresh on each arrange pass. Refresh depends on the parts found in
 * OnApplyTemplate and on Visual, which the base class fills from the template.
 */
namespace Designer3DLib.Gizmos
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Media3D;
    using System.Windows.Media;
    using Designer3DLib.Gizmos3D;
    using WPFLibrary;
    using Designer3DLib.Services;

    public class MultiManipulatorControl : ControlVisual3DContainerGizmo<MultiManipulatorGizmo>, IRefreshNotify
    {
        public static readonly DependencyProperty ActiveModeProperty = DependencyProperty.Register("ActiveMode", typeof(MultiManipulatorMode), typeof(MultiManipulatorControl), new PropertyMetadata(MultiManipulatorMode.None));
        private Canvas _canvas;
        private MoveGizmo _moveGizmo;
        private StackPanel _controls;


        public MultiManipulatorMode ActiveMode
        {
            get { return (MultiManipulatorMode) GetValue(ActiveModeProperty); }
            set { SetValue(ActiveModeProperty, value); }
		}

        static MultiManipulatorControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MultiManipulatorControl), new FrameworkPropertyMetadata(typeof (MultiManipulatorControl)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Parts are looked up by name; a missing part stays null and Refresh skips it.
            _canvas = Template.FindName("_canvas", this) as Canvas;
            _moveGizmo = Template.FindName("MoveGizmo", this) as MoveGizmo;
            _controls = Template.FindName("Controls", this) as StackPanel;
        }


        public Canvas Canvas
        {
            get
            {
                return _canvas;
            }
        }

        #region IRefreshNotify Members

        public void Refresh()
        {

            if (_moveGizmo != null)
            {
                // Visual must be set; its local origin is mapped into viewport coordinates.
                Matrix3D transform = Visual.GetVisualToViewportTransform();
                Point3D origin = transform.Transform(new Point3D());
                Point position = new Point(origin.X, origin.Y);
                Canvas.SetLeft(_moveGizmo, position.X);
                Canvas.SetTop(_moveGizmo, position.Y);
                // Bounds are relative to the move gizmo, so adding its bottom-left corner puts the
                // panel beneath it. For example, origin (200,150) with bottom-left (-20,30) puts
                // the controls at (180,180).
                Rect bounds = VisualTreeHelper.GetDescendantBounds(_moveGizmo);
                position.X += bounds.BottomLeft.X;
                position.Y += bounds.BottomLeft.Y;
                if (_controls != null)
                {
                    Canvas.SetLeft(_controls, position.X);
                    Canvas.SetTop(_controls, position.Y);
                }
            }
        }

        #endregion
    }
}
