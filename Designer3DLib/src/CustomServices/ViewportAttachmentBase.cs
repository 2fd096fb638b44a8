/*
 * Hosts a designer overlay control on a Viewport3D and routes selection, drag and per-frame
 * refresh to services attached to it. Setting Viewport registers this control as the viewport's
 * overlay host and starts a per-frame Rendering callback. Each frame, every IRefreshNotify service
 * found under the "Render" key is refreshed. The control also hit-tests the 3D scene under the
 * controller point and runs a drag from BeginDrag through mouse moves to EndDrag. The chosen drag
 * behaviour and dragged object are kept in fields between those calls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Input;
using Designer3DLib.Services;
using AttachedServicesLib;

namespace Designer3DLib.CustomServices
{
	public abstract class ViewportAttachmentBase : Control, IViewport3DAttachment, IDesignerOverlay
	{
		/// <summary>
		/// Non-null only while a drag is in progress. OnPreviewMouseMove forwards moves only while
		/// it is set, and OnEndDragExecuted clears it.
		/// </summary>
		private IDragDropBehaviour3D _dragDropBehaviour;
		private object _dragDropObject;
		public static readonly DependencyProperty ViewportProperty =
			DependencyProperty.Register("Viewport", typeof(Viewport3D), typeof(ViewportAttachmentBase), new PropertyMetadata(ViewportPropertyChanged));

		#region IViewportAttachment Members

		public Viewport3D Viewport
		{
			get { return (Viewport3D)GetValue(ViewportProperty); }
			set { SetValue(ViewportProperty, value); }
		}

		private static void ViewportPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ViewportAttachmentBase attachment = (ViewportAttachmentBase)d;
			attachment.SetViewport((Viewport3D)e.OldValue, (Viewport3D)e.NewValue);
		}

		#endregion

		protected ViewportAttachmentBase()
		{
			CommandBindings.Add(new CommandBinding(Services.SelectionCommands.SelectItem, OnSelectItemExecuted));
			CommandBindings.Add(new CommandBinding(Services.SelectionCommands.ItemSelected, OnItemSelectedExecuted));
			CommandBindings.Add(new CommandBinding(OverlayCommands.BeginDrag, OnBeginDragExecuted));
			CommandBindings.Add(new CommandBinding(OverlayCommands.EndDrag, OnEndDragExecuted));
		}

		/// <summary>
		/// Services are attached before Viewport is assigned, so they are already present when that
		/// assignment runs SetViewport.
		/// </summary>
		protected ViewportAttachmentBase(Viewport3D viewport, params object[] services)
			: this()
		{
			AttachedServices.AddServices(this, services);
			Viewport = viewport;
		}

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			// Forces the template to be built as soon as the control is initialized, rather than
			// waiting for the first layout pass.
			ApplyTemplate();
		}

		#region IDesigner3DAttachment Members

		Designer3D _designer;

		public Designer3D Designer
		{
			get { return _designer; }
			set { _designer = value; }
		}

		#endregion

		protected virtual void SetViewport(Viewport3D currentViewport, Viewport3D newViewport)
		{
			// The Rendering handler is added and removed as the viewport is set and cleared;
			// setting one viewport over another keeps the one handler.
			if (newViewport == null)
				CompositionTarget.Rendering -= CompositionTarget_Rendering;
			else if (currentViewport == null)
				CompositionTarget.Rendering += CompositionTarget_Rendering;
			// The old viewport's overlay value is cleared so it no longer refers to this control.
			if (currentViewport != null)
				currentViewport.ClearValue(OverlayServices.OverlayProperty);
			if (newViewport != null)
				OverlayServices.SetHost(newViewport, this);
		}

		protected object GetMouseOver()
		{
			IDesignerOverlay3DInteraction interaction = AttachedServices.GetService<IDesignerOverlay3DInteraction>(true, this);
			Visual viewport = interaction.Viewport;
			if (viewport == null)
				return null;
			object result = null;
			// The filter descends through the Viewport3DVisual and through each Visual3D the
			// interaction service accepts. ContinueSkipSelf still tests a rejected element's
			// children. The result callback stops at the first mesh hit that the service maps to a
			// non-null object, so the nearest accepted hit wins. The method returns null when
			// there is no viewport or no such hit.
			VisualTreeHelper.HitTest(viewport, delegate(DependencyObject potentialHitTestTarget)
			{
				Visual3D potential3dTarget = potentialHitTestTarget as Visual3D;
				if (potential3dTarget != null)
				{
					return interaction.HitTestVisible(potential3dTarget) ?
						HitTestFilterBehavior.Continue : HitTestFilterBehavior.ContinueSkipSelf;
				}
				else if (potentialHitTestTarget is Viewport3DVisual)
					return HitTestFilterBehavior.Continue;
				else
					return HitTestFilterBehavior.ContinueSkipSelf;
			},
			delegate(HitTestResult hitTestResult)
			{
				RayMeshGeometry3DHitTestResult result3d = hitTestResult as RayMeshGeometry3DHitTestResult;
				if (result3d != null)
				{
					result = interaction.GetTestResult(result3d);
					if (result != null)
						return HitTestResultBehavior.Stop;
				}
				return HitTestResultBehavior.Continue;
			},
			new PointHitTestParameters(interaction.ControllerPoint));
			return result;
		}

		#region Command Handlers

		protected virtual void OnSelectItemExecuted(object sender, ExecutedRoutedEventArgs e)
		{
		}

		protected virtual void OnItemSelectedExecuted(object sender, ExecutedRoutedEventArgs e)
		{
		}

		protected virtual void OnBeginDragExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = ((UIElement)e.OriginalSource).CaptureMouse();
			if (!e.Handled)
				return;//typically, what we are grabbing is not intersecting the mouse anymore
			IDesignerOverlay3DInteraction interaction = AttachedServices.GetService<IDesignerOverlay3DInteraction>(true, this);
			// Candidates are the interaction's objects and then this control. The first one that
			// has a drag behaviour keyed by the command parameter, and whose DragStart returns
			// true, owns the drag. If none does, the field is cleared and mouse capture is
			// released.
			foreach (object item in AttachedServices.EnumerateAll(new object[] { interaction.Objects, this }))
			{
				_dragDropBehaviour = AttachedServices.GetServiceByKey<IDragDropBehaviour3D>(e.Parameter, item);
				if (_dragDropBehaviour != null)
				{
					_dragDropObject = item;
					e.Handled = _dragDropBehaviour.DragStart(_dragDropObject, interaction.ContactPoint, interaction.ControllerPoint);
					if (e.Handled)
						return;
				}
			}
			_dragDropBehaviour = null;
			((UIElement)e.OriginalSource).ReleaseMouseCapture();
		}

		protected virtual void OnEndDragExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if (_dragDropBehaviour != null)
			{
				// The behaviour is cleared before EndDrag is raised again on the Designer, so if
				// that command reaches this handler again it does nothing.
				_dragDropBehaviour.DragDrop(false);
				_dragDropBehaviour = null;
				if (Mouse.Captured != null)
					Mouse.Captured.ReleaseMouseCapture();
				if (OverlayCommands.EndDrag.CanExecute(_dragDropObject, Designer))
				{
					OverlayCommands.EndDrag.Execute(_dragDropObject, Designer);
				}
			}
		}

		#endregion

		#region Event Handlers

		protected override void OnMouseDown(MouseButtonEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();//so that the Designer3D knows this is the visual that last called OnMouseDown
		}

		protected override void OnPreviewMouseMove(MouseEventArgs e)
		{
			base.OnPreviewMouseMove(e);
			if (_dragDropBehaviour != null)
			{
				// The position is taken relative to this control. Marking the event handled keeps
				// the move from reaching other handlers while a drag is active.
				_dragDropBehaviour.DragMove(e.GetPosition(this));
				e.Handled = true;
			}
		}
		#endregion

		private void CompositionTarget_Rendering(object sender, EventArgs e)
		{
			string renderKey = "Render";
			// Viewport is non-null here because the Rendering handler is removed whenever the
			// viewport is set to null.
			object[] parameters = new object[] { Viewport.Camera, Viewport, this };
			AttachedServices.CallServiceByKey<IRefreshNotify>(renderKey, parameters, delegate(IRefreshNotify item)
			{
				item.Refresh();
			});
		}
	}
}
