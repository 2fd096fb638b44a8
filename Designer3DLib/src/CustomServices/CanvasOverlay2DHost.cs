/*
 * Hosts 2D overlay gizmos as children of a templated canvas (PART_Canvas), lays them out on every
 * arrange pass, and drives drag-and-drop split-out of a gizmo. Arranging follows a fixed sequence.
 * First every gizmo is refreshed. Then each is moved to the spot its ILayout2DStrategy wants.
 * Next, overlaps are resolved through IIntersectionStrategy2D until nothing moves. Finally, an
 * ISplitoutBehaviour compares desired and actual places. The BeginDrag and EndDrag commands and
 * the preview mouse-move override share one IDragDropBehaviour field while a drag runs. Adding and
 * removing gizmos notifies an IOverlayHostGizmoAttachment service.
 */
namespace Designer3DLib.CustomServices
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Media.Media3D;
	using AttachedServicesLib;
	using Designer3DLib.DefaultServices;
	using Designer3DLib.Resources;
	using Designer3DLib.Services;

    public class CanvasOverlay2DHost : Control, IOverlay2DHost
	{
        /// <summary>
        /// Attached flag, default true; BeginDrag starts a drag only on a gizmo whose flag is true.
        /// </summary>
        public static readonly DependencyProperty CanSplitoutProperty;
	    /// <summary>
	    /// Set in OnApplyTemplate; most members dereference it unchecked, so the template must be
	    /// applied first.
	    /// </summary>
	    private Canvas _PART_Canvas;
        /// <summary>
        /// Non-null only from a successful DragStart until EndDrag; while set, mouse moves are
        /// forwarded to it.
        /// </summary>
        private IDragDropBehaviour _dragDropProvider;
        private Designer3D _designer;

	    public Designer3D Designer
	    {
	        get { return _designer; }
            set { _designer = value; }
	    }
		/// <summary>
		/// The default style key makes the theme style for this type supply the template that must
		/// contain PART_Canvas.
		/// </summary>
		static CanvasOverlay2DHost()
		{
			CanSplitoutProperty = DependencyProperty.RegisterAttached(
                "CanSplitout",
                typeof(bool),
                typeof(CanvasOverlay2DHost),
                new PropertyMetadata(true)
			);
            
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
				typeof(CanvasOverlay2DHost),
				new FrameworkPropertyMetadata(typeof(CanvasOverlay2DHost))
			);
		}

        public static bool GetCanSplitout(DependencyObject obj)
        {
            return (bool)obj.GetValue(CanSplitoutProperty);
        }
        public static void SetCanSplitout(DependencyObject obj, bool value)
        {
            obj.SetValue(CanSplitoutProperty, value);
        }

		/// <summary>
		/// The commands are bound on the host so that, routed up from a gizmo inside the canvas,
		/// they reach it.
		/// </summary>
		public CanvasOverlay2DHost()
		{
			CommandBindings.Add(new CommandBinding(SelectionCommands.SelectItem, OnSelectItemExecuted));
			CommandBindings.Add(new CommandBinding(OverlayCommands.BeginDrag, OnBeginDragExecuted));
			CommandBindings.Add(new CommandBinding(OverlayCommands.EndDrag, OnEndDragExecuted));
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			_PART_Canvas = GetTemplateChild("PART_Canvas") as Canvas;
			// Every gizmo lives in this canvas, so a template without it cannot host anything.
			if (_PART_Canvas == null) throw new InvalidOperationException("No PART_Canvas element found.");
		}


		/// <summary>
		/// Only marks arrange as invalid; the layout work runs in ArrangeOverride on the next pass.
		/// </summary>
		public void Update()
		{
			InvalidateArrange();
		}
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            Size retVal = base.ArrangeOverride(arrangeSize);

            // A snapshot taken through this type's enumerator fixes the order, which the final
            // loop uses to index positions.
            List<IGizmo> gizmos = new List<IGizmo>(this);
            List<Rect> positions = new List<Rect>();

            foreach (IGizmo gizmo in gizmos)
            {
                // All refreshes finish before any gizmo is placed, so placement reads their
                // refreshed state.
                AttachedServices.CallService<IRefreshNotify>(new object[] { gizmo }, refresh=>refresh.Refresh());
            }
            foreach (IGizmo gizmo in gizmos)
            {
                UIElement child = (UIElement)gizmo;
                // Canvas.Left/Top are NaN when unset, giving a rect with NaN X or Y.
                Rect childRect = GetCanvasElementRect(child);

                ILayout2DStrategy layoutBehaviour = AttachedServices.GetService<ILayout2DStrategy>(child);
                if (layoutBehaviour != null)
                {
                    // A null result leaves the gizmo where it is.
                    Point? position = layoutBehaviour.GetDesiredPosition(child.RenderSize);

                    if (position != null)
                    {
                        // The desired location is recorded even when the strategy is disabled;
                        // only enabled gizmos are actually moved.
                        childRect.Location = position.Value;
                        if (OverlayServices.GetIsLayoutStratergyEnabled(child))
                        {

                            Canvas.SetLeft(child, childRect.X);
                            Canvas.SetTop(child, childRect.Y);
                        }
                    }
                }
                // positions[i] holds the i-th gizmo's desired rect, or its current rect when no
                // position was given.
                positions.Add(childRect);
            }

            // Whole overlap passes repeat while any pass changed a rect.
            bool retry;
            do
            {

                retry = false;
                foreach (IGizmo gizmo in gizmos)
                {
                    UIElement child = (UIElement)gizmo;
                    Rect childRect = GetCanvasElementRect(child);
                    // A gizmo with no left or top is not used as the moving side.
                    if (double.IsNaN(childRect.X) || double.IsNaN(childRect.Y))
                    {
                        continue;
                    }
                    // The cast holds because AddGizmo only admits UIElements.
                    foreach (UIElement otherChild in gizmos)
                    {
                        if (child == otherChild)
                        {
                            continue;
                        }

                        Rect otherChildRect = GetCanvasElementRect(otherChild);
                        if (childRect.IntersectsWith(otherChildRect))
                        {
                            // Only this child's strategy is asked, but each overlapping pair is
                            // met from both sides, so either gizmo's strategy can act.
                            IIntersectionStrategy2D intersection=AttachedServices.GetService<IIntersectionStrategy2D>(child);

                            if (intersection != null)
                            {
                            Rect oldRect = childRect;
                            Rect oldRectOther = otherChildRect;
                            // The strategy may change either rect. For example, moving childRect
                            // from (10,10) to (10,40) sets Canvas.Top to 40 and forces another
                            // pass. The updated childRect is then used for the remaining
                            // comparisons.
                            intersection.ResolveIntersecion(ref childRect, ref otherChildRect);
                            if (oldRect != childRect)
                            {
                                Canvas.SetLeft(child, childRect.X);
                                Canvas.SetTop(child, childRect.Y);
                                retry = true;
                            }
                            if (oldRectOther!= otherChildRect)
                            {
                                Canvas.SetLeft(otherChild, otherChildRect.X);
                                Canvas.SetTop(otherChild, otherChildRect.Y);
                                retry = true;
                            }


                            }
                        }
                    }

                }
            }
            while (retry);

            int positionIndex = 0;
            foreach (IGizmo gizmo in gizmos)
            {
                UIElement child = (UIElement)gizmo;

                // Only gizmos whose layout strategy is disabled, that is split out, report desired
                // versus actual rect.
                if (!OverlayServices.GetIsLayoutStratergyEnabled(child))
                {
                    // The split-out behaviour is looked up on the host, not on the gizmo.
                    ISplitoutBehaviour splitoutBehaviour = AttachedServices.GetService<ISplitoutBehaviour>(this);
                    if (splitoutBehaviour != null)
                    {
                        splitoutBehaviour.Update(gizmo, positions[positionIndex] ,GetCanvasElementRect(child));
                    }
                }

                positionIndex++;
            }

            return retVal;
        }
        public T AddGizmo<T>(T gizmo, params object[] services) where T : IGizmo
		{
			if (!(gizmo is UIElement)) throw new ArgumentException(string.Format(Exceptions.GizmoMustBeUIElement, gizmo.GetType()), "gizmo");
			// Ensures _PART_Canvas exists before the child is added.
			ApplyTemplate();
			_PART_Canvas.Children.Add(gizmo as UIElement);

			// Services such as ILayout2DStrategy or IIntersectionStrategy2D go on the gizmo, where
			// ArrangeOverride looks them up.
			AttachedServices.AddServices(gizmo as DependencyObject, services);

            IOverlayHostGizmoAttachment attachment = AttachedServices.GetService<IOverlayHostGizmoAttachment, OverlayHostAttachment>(this);
            // Called after the gizmo is in the canvas and has its services.
            attachment.AttachGizmo(this, gizmo);
            return gizmo;
		}

        public void RemoveGizmo(IGizmo gizmo)
		{
			// A gizmo not on this canvas is ignored.
			int index = _PART_Canvas.Children.IndexOf((UIElement)gizmo);
			if (index < 0) return;
			RemoveGizmoAt(index);
		}

		/// <summary>
		/// Detaching (null host) and clearing the overlay property happen before the child leaves
		/// the canvas. An index out of range throws.
		/// </summary>
		public void RemoveGizmoAt(int index)
		{
			IGizmo gizmo = (IGizmo)_PART_Canvas.Children[index];
            IOverlayHostGizmoAttachment attachment = AttachedServices.GetService<IOverlayHostGizmoAttachment, OverlayHostAttachment>(this);
            attachment.AttachGizmo(null, gizmo);
            ((DependencyObject)gizmo).ClearValue(OverlayServices.OverlayProperty);
            
            if (_PART_Canvas != null) _PART_Canvas.Children.RemoveAt(index);
		}

		public void Clear()
		{
			if (_PART_Canvas == null) return;
			// Walks backwards so each removal leaves the lower indices unchanged.
			for (int i = _PART_Canvas.Children.Count - 1; i >= 0; i--)
			{
				RemoveGizmoAt(i);
			}
		}



        /// <summary>
        /// Climbs from an element through visual parents, or logical parents for non-visuals, until
        /// it meets a direct child of the canvas. It returns null if the top of the tree is reached
        /// first.
        /// </summary>
        private UIElement FindCanvasChild(DependencyObject depObj)
		{
			while (depObj != null)
			{
				UIElement item = depObj as UIElement;
				if ((item != null) && (_PART_Canvas.Children.Contains(item)))
				{
					break;
				}

				if ((depObj is Visual) || (depObj is Visual3D)) depObj = VisualTreeHelper.GetParent(depObj);
				else depObj = LogicalTreeHelper.GetParent(depObj);
			}
			return depObj as UIElement;
		}

        public	Canvas Canvas
		{
			get
			{
				return _PART_Canvas;
			}
		}

        /// <summary>
        /// X/Y come from Canvas.Left/Top and may be NaN; the size is the rendered size.
        /// </summary>
        private Rect GetCanvasElementRect( UIElement element)
		{
            return new Rect(Canvas.GetLeft(element), Canvas.GetTop(element), element.RenderSize.Width, element.RenderSize.Height);
		}

        protected void OnSelectItemExecuted(object sender, ExecutedRoutedEventArgs e)
		{
		}

        protected void OnBeginDragExecuted(object sender, ExecutedRoutedEventArgs e)
		{
            // The provider is chosen by the command parameter as key.
            _dragDropProvider = AttachedServices.GetServiceByKey<IDragDropBehaviour>(e.Parameter, this);
			if (_dragDropProvider != null)
			{
				// The gizmo under the pointer is found by climbing from the element directly under
				// the mouse.
				IInputElement mouseItem = Mouse.DirectlyOver;
				UIElement item = FindCanvasChild((System.Windows.DependencyObject)mouseItem);
				IGizmo gizmo = item as IGizmo;
				if (gizmo != null)
				{
                    if (GetCanSplitout(item))
					{
						// Capture is taken on the element that raised the command; if it fails,
						// the drag is abandoned.
						e.Handled = ((UIElement)e.OriginalSource).CaptureMouse();
						if (!e.Handled) { _dragDropProvider = null; return; }

                        Point mousePosition = Mouse.GetPosition(this);

						// A false result releases capture and falls through to clear the provider.
						e.Handled = _dragDropProvider.DragStart(gizmo, mousePosition);

						if (e.Handled)
						{
							// Drop is listened to only for a drag that started, so a refused start
							// leaves no handler behind.
							_dragDropProvider.Drop += new EventHandler<DragDropEventArgs>(IDragDropBehaviour_Drop);
                            // A gizmo is split out at drag start only while its layout strategy is
                            // enabled.
                            if (OverlayServices.GetIsLayoutStratergyEnabled(item))
						    {
                                ISplitoutBehaviour splitoutBehaviour = AttachedServices.GetService<ISplitoutBehaviour>(e.Parameter, this);
                                if (splitoutBehaviour != null) splitoutBehaviour.SplitOut(this, gizmo);
						    }
						    // Returning here keeps the provider set for the drag; every other path
						    // clears it below.
						    return;
						}
						else
						{
							((UIElement)e.OriginalSource).ReleaseMouseCapture();
						}
					}
				}
			}
			_dragDropProvider = null;
		}

        protected void OnEndDragExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if (_dragDropProvider != null)
			{
				_dragDropProvider.DragDrop(false);
                // Removing a handler already removed by the Drop handler is a no-op.
                _dragDropProvider.Drop -= new EventHandler<DragDropEventArgs>(IDragDropBehaviour_Drop);
				_dragDropProvider = null;
                if (Mouse.Captured != null) Mouse.Captured.ReleaseMouseCapture();
			}
		}

		protected override void OnPreviewMouseMove(MouseEventArgs e)
		{
			base.OnPreviewMouseMove(e);
			if (_dragDropProvider != null)
			{
				// Positions are relative to the host, the same frame passed to DragStart.
				_dragDropProvider.DragMove(e.GetPosition(this));
				e.Handled = true;
			}
		}


        /// <summary>
        /// Canvas children that are not gizmos are skipped; the template must be applied.
        /// </summary>
        public IEnumerator<IGizmo> GetEnumerator()
        {
            foreach (var child in _PART_Canvas.Children)
            {
                IGizmo gizmo = child as IGizmo;
                if (gizmo != null) yield return gizmo;
            }
        }
        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }



        private void IDragDropBehaviour_Drop(object sender, DragDropEventArgs e)
        {
            IDragDropBehaviour dragDropProvider = (IDragDropBehaviour)sender;

            // The handler unsubscribes itself, so each drag gets at most one drop callback.
            dragDropProvider.Drop -= new EventHandler<DragDropEventArgs>(IDragDropBehaviour_Drop);

            ISplitoutBehaviour splitoutBehaviour = AttachedServices.GetService<ISplitoutBehaviour>(this);
            if (splitoutBehaviour != null)
            {
                UIElement child = (UIElement)e.Item;
                ILayout2DStrategy layoutBehaviour = AttachedServices.GetService<ILayout2DStrategy>(child);
                if (layoutBehaviour != null)
                {
					// Compares where the layout strategy wants the gizmo with where it was
					// dropped. If the behaviour's CanRestore accepts that pair, the gizmo is
					// restored.
					Rect startPosition = GetCanvasElementRect(child);
                    Point? position = layoutBehaviour.GetDesiredPosition(child.RenderSize);
                    // With no desired position, both rects passed below are the current one.
                    if (position != null) startPosition.Location = position.Value;
                    if (splitoutBehaviour.CanRestore((IGizmo)e.Item, startPosition, GetCanvasElementRect(child)))
                    {
                        splitoutBehaviour.Restore((IGizmo)e.Item);
                    }
                }
            }
        }
	}
}
