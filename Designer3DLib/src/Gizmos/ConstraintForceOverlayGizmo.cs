/*
 * Overlay gizmo that displays a force value as text in its content.
 */
namespace Designer3DLib.Gizmos
{
    using System.Windows;
    using System.Windows.Controls;
    public class ConstraintForceOverlayGizmo : ContentControl, IGizmo
    {
        static ConstraintForceOverlayGizmo()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ConstraintForceOverlayGizmo), new FrameworkPropertyMetadata(typeof(ConstraintForceOverlayGizmo)));
        }

        private double _force;

        public double Force
        {
            get { return _force; }
            set
            {
                _force = value;
                TextBlock textBlock = base.Content as TextBlock;
                // Any content that is not a TextBlock is replaced on set.
                if (textBlock == null) base.Content = (textBlock = new TextBlock());
                // "#.##" keeps at most two decimals, so 3.14159 shows "3.14" and 0 shows an empty
                // string.
                textBlock.Text = _force.ToString("#.##");
            }
        }
    }
}
