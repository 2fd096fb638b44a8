/*
 * Moves a UIElement gizmo around a Canvas by rewriting its Canvas.Left/Right/Top/Bottom attached
 * values. DragStart saves the pointer position and, for each axis, the element's starting offset
 * and which side it is anchored to. DragMove adds the pointer's movement to that saved offset and
 * clamps the result to DragBounds. It then writes the offset back to the same side and raises
 * Move. DragDrop raises Drop, restores the opacity that DragStart halved, and ends the drag. The
 * private fields carry state between these calls, so each drag starts with a successful DragStart.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using AttachedServicesLib;
using Designer3DLib.Resources;
using Designer3DLib.Services;

namespace Designer3DLib.CustomServices
{
    public class CanvasDragDropBehaviour : DependencyObject, IDragDropBehaviour
    {
        /// <summary>
        /// Attached flag read from the dragged element; when true, DragMove skips clamping to
        /// DragBounds. It defaults to false.
        /// </summary>
        public static readonly DependencyProperty AllowDragOutOfViewProperty =
            DependencyProperty.RegisterAttached("AllowDragOutOfView", typeof(bool), typeof(CanvasDragDropBehaviour), new PropertyMetadata(false));

        /// <summary>
        /// Attached flag read from the gizmo; when false, DragStart refuses the drag. It defaults
        /// to true.
        /// </summary>
        public static readonly DependencyProperty CanDragProperty =
            DependencyProperty.RegisterAttached("CanDrag", typeof(bool), typeof(CanvasDragDropBehaviour), new PropertyMetadata(true));

        #region Properties

        /// <summary>
        /// The default Rect.Empty turns clamping off entirely.
        /// </summary>
        public static readonly DependencyProperty DragBoundsProperty =
            DependencyProperty.Register("DragBounds", typeof(Rect), typeof(CanvasDragDropBehaviour),
                new UIPropertyMetadata(Rect.Empty));

        #endregion
        public Rect DragBounds
        {
            get { return (Rect)GetValue(DragBoundsProperty); }
            set { SetValue(DragBoundsProperty, value); }
        }
        public CanvasDragDropBehaviour()
        {
        }

        /// <summary>
        /// Registers the given service objects on this behaviour through AttachedServices before
        /// storing the bounds.
        /// </summary>
        public CanvasDragDropBehaviour(Rect dragBounds, params Object[] services)
        {
            AttachedServices.AddServices(this, services);
            DragBounds = dragBounds;
        }
        public static bool GetAllowDragOutOfView(DependencyObject obj)
        {
            return (bool)obj.GetValue(AllowDragOutOfViewProperty);
        }
        public static void SetAllowDragOutOfView(DependencyObject obj, bool value)
        {
            obj.SetValue(AllowDragOutOfViewProperty, value);
        }
        public static bool GetCanDrag(DependencyObject obj)
        {
            return (bool)obj.GetValue(CanDragProperty);
        }

        public static void SetCanDrag(DependencyObject obj, bool value)
        {
            obj.SetValue(CanDragProperty, value);
        }

        #region IDragDropBehaviour Members

        private bool _modifyLeftOffset;

        private bool _modifyTopOffset;

        private double _origHorizOffset;

        private double _origVertOffset;

        private Point _origPoint;

        private UIElement _draggingElement;

        /// <summary>
        /// Returns false for a null gizmo or one whose CanDrag is false. Throws ArgumentException
        /// when the gizmo is not a UIElement. Whether a drag is already active is passed to
        /// AssertServiceInUse before anything else happens.
        /// </summary>
        public bool DragStart(IGizmo draggingGizmo, Point controllerPoint)
        {
            if (draggingGizmo == null)
                return false;
            AttachedServices.AssertServiceInUse(_draggingElement != null, this);
            UIElement element = draggingGizmo as UIElement;
            if (element == null)
                throw new ArgumentException(string.Format(Exceptions.GizmoMustBeUIElement, draggingGizmo));
            if (GetCanDrag(element))
            {
                _origPoint = controllerPoint;
                _draggingElement = element;
                // WPF returns NaN for any of these sides that was never set, and ResolveOffset
                // relies on that.
                double left = Canvas.GetLeft(_draggingElement);
                double right = Canvas.GetRight(_draggingElement);
                double top = Canvas.GetTop(_draggingElement);
                double bottom = Canvas.GetBottom(_draggingElement);

                // For example, Left unset and Right 30 gives a start offset of 30 with
                // _modifyLeftOffset false, so the drag keeps driving Right.
                _origHorizOffset = ResolveOffset(left, right, out _modifyLeftOffset);
                _origVertOffset = ResolveOffset(top, bottom, out _modifyTopOffset);
                // Halved to mark the element as being dragged; DragDrop doubles it back.
                _draggingElement.Opacity *= 0.5;
                return true;
            }
            else
            {
                // Cleared so that a DragMove after a refused start does nothing.
                _draggingElement = null;
                return false;
            }
        }

        /// <summary>
        /// Prefers side1 whenever it is set. If only side2 is set, it returns side2 and reports
        /// useSide1 false. If neither is set, it returns 0 and anchors to side1.
        /// </summary>
        private static double ResolveOffset(double side1, double side2, out bool useSide1)
        {
            useSide1 = true;
            double result;
            if (double.IsNaN(side1))
            {
                if (double.IsNaN(side2))
                {
                    result = 0;
                }
                else
                {
                    result = side2;
                    useSide1 = false;
                }
            }
            else
            {
                result = side1;
            }
            return result;
        }

        /// <summary>
        /// Drop is raised before the opacity is restored, so handlers still see the
        /// half-transparent element as Item. The cancelled flag is only passed on; the position is
        /// not reverted here.
        /// </summary>
        public void DragDrop(bool cancelled)
        {
            if (Drop != null)
                Drop(this, new DragDropEventArgs(cancelled, _draggingElement));
            _draggingElement.Opacity *= 2;
           _draggingElement = null;
        }

        public void DragMove(Point controllerPoint)
        {
            if (_draggingElement == null)
                return;

            double newHorizOffset;
            // A Right- or Bottom-anchored offset counts inward from the far edge. So a pointer
            // moving +10 from a Right offset of 30 gives 20.
            if (_modifyLeftOffset)
                newHorizOffset = _origHorizOffset + (controllerPoint.X - _origPoint.X);
            else
                newHorizOffset = _origHorizOffset - (controllerPoint.X - _origPoint.X);

            double newVertOffset;
            if (_modifyTopOffset)
                newVertOffset = _origVertOffset + (controllerPoint.Y - _origPoint.Y);
            else
                newVertOffset = _origVertOffset - (controllerPoint.Y - _origPoint.Y);


            Rect dragBounds = DragBounds;
            // Only applied when bounds were given and the element has not opted out.
            if (dragBounds != Rect.Empty && !GetAllowDragOutOfView(_draggingElement))
            {
                // The proposed offsets are turned into a Left/Top rectangle, so both anchorings
                // compare against DragBounds the same way.
                Rect elemRect = CalculateDragElementRect(_draggingElement, newHorizOffset, newVertOffset);
                bool leftOff = elemRect.Left < dragBounds.Left;
                bool rightOff = elemRect.Right > dragBounds.Right;
                if (leftOff)
                {
                    // Only one of left/right is corrected. A Left-anchored element goes to offset
                    // 0, and a Right-anchored one gets DragBounds.Right minus its width.
                    newHorizOffset = _modifyLeftOffset ? 0 : dragBounds.Right - elemRect.Width;
                }
                else if (rightOff)
                {
                    newHorizOffset = _modifyLeftOffset ? dragBounds.Right - elemRect.Width : 0;
                }

                // Vertical clamping mirrors the horizontal case, using Top/Bottom and the
                // element's height.
                bool topOff = elemRect.Top < dragBounds.Top;
                bool bottomOff = elemRect.Bottom > dragBounds.Bottom;
                if (topOff)
                {
                    newVertOffset = _modifyTopOffset ? 0 : dragBounds.Bottom - elemRect.Height;
                }
                else if (bottomOff)
                {
                    newVertOffset = _modifyTopOffset ? dragBounds.Bottom - elemRect.Height : 0;
                }
            }

            // Writes back to the side chosen in DragStart, so the opposite side is never given a
            // value.
            if (_modifyLeftOffset)
                Canvas.SetLeft(_draggingElement, newHorizOffset);
            else
                Canvas.SetRight(_draggingElement, newHorizOffset);
            if (_modifyTopOffset)
                Canvas.SetTop(_draggingElement, newVertOffset);
            else
                Canvas.SetBottom(_draggingElement, newVertOffset);
            // Raised after the new position is written, with no details in the event data.
            if (Move != null)
                Move(this, EventArgs.Empty);
        }

        public event EventHandler Move;

        public event EventHandler<DragDropEventArgs> Drop;

        #endregion

        /// <summary>
        /// Builds the element's rectangle in Left/Top terms from the proposed offsets and its
        /// RenderSize, for comparison with DragBounds; Right and Bottom count from the canvas's
        /// own size.
        /// </summary>
        private Rect CalculateDragElementRect(UIElement element, double newHorizOffset, double newVertOffset)
        {
            Size size = element.RenderSize;
            // Takes the canvas size from the element's visual parent, which must be a UIElement.
            // For example, canvas width 400, Right 30 and width 50 give x = 320.
            Size canvasSize = ((UIElement)VisualTreeHelper.GetParent(element)).RenderSize;
            double x;
            if (_modifyLeftOffset)
                x = newHorizOffset;
            else
                x = canvasSize.Width - newHorizOffset - size.Width;
            double y;
            if (_modifyTopOffset)
                y = newVertOffset;
            else
                y = canvasSize.Height - newVertOffset - size.Height;
            Point topLeft = new Point(x, y);

            return new Rect(topLeft, size);
        }
    }
}
