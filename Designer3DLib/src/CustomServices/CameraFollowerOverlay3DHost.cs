/*
 * Hosts 3D gizmos in a separate overlay Viewport3D, whose camera comes from an
 * ICameraAttachmentProvider based on the camera of the viewport this control is attached to. Added
 * gizmos are kept in an ordered list, parented under a ModelVisual3D gizmo host, refreshed through
 * IRefreshNotify and then placed by their ILayout3DStrategy. Each mouse move stores the gizmo hit
 * under the pointer. That stored hit drives the cursor, the IDesignerOverlay3DInteraction members,
 * and selection when the select command has no parameter. SetViewport calls ApplyTemplate to
 * create the template parts before the overlay camera is set, and every viewport change removes
 * all gizmos first.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Designer3DLib.Services;
using AttachedServicesLib;
using Designer3DLib.Resources;
using Designer3DLib.DefaultServices;
using WPFLibrary;

namespace Designer3DLib.CustomServices
{
	[TemplatePart(Name = "PART_Viewport3D", Type = typeof(Viewport3D))]
	[TemplatePart(Name = "PART_GizmoHost", Type = typeof(ModelVisual3D))]
	public class CameraFollowerOverlay3DHost : ViewportAttachmentBase, IOverlay3DHost, IDesignerOverlay3DInteraction
	{
		#region Class Variables
		/// <summary>
		/// Template parts; when the template lacks either one, OnApplyTemplate builds it in code
		/// and places the gizmo host inside the overlay viewport.
		/// </summary>
		private ModelVisual3D _PART_GizmoHost;
		private Viewport3D _PART_Viewport3D;
		#endregion
		static CameraFollowerOverlay3DHost()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(CameraFollowerOverlay3DHost), new FrameworkPropertyMetadata(typeof(CameraFollowerOverlay3DHost)));
		}

		/// <summary>
		/// Gizmos in insertion order; RemoveGizmoAt indexes into this list, and enumerating the
		/// host walks it in the same order.
		/// </summary>
		private readonly List<IGizmo3D> _gizmos = new List<IGizmo3D>();

		public CameraFollowerOverlay3DHost()
		{

		}

		public CameraFollowerOverlay3DHost(Viewport3D viewport, params object[] services)
			: base(viewport, services)
		{
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// A missing part returns null and is replaced below; a part of another type makes the
			// cast throw.
			_PART_Viewport3D = (Viewport3D)GetTemplateChild("PART_Viewport3D");
			if (_PART_Viewport3D == null)
			{
				_PART_Viewport3D = new Viewport3D();
				AddVisualChild(_PART_Viewport3D);
			}
			_PART_GizmoHost = (ModelVisual3D)GetTemplateChild("PART_GizmoHost");
			if (_PART_GizmoHost == null)
			{
				_PART_GizmoHost = new ModelVisual3D();
				// A gizmo host built in code goes into whichever viewport is in use, from the
				// template or the fallback.
				_PART_Viewport3D.Children.Add(_PART_GizmoHost);
			}
			OverlayServices.SetHost(_PART_Viewport3D, this);
		}

		#region Events
		/// <summary>
		/// Guard against re-entry: a select command raised while a selection is in progress returns
		/// at once.
		/// </summary>
		private bool _selecting;

		protected override void OnSelectItemExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if (_selecting)
				return;
			_selecting = true;
			base.OnSelectItemExecuted(sender, e);
			ISelectionBehaviour selection;
			object hoveredItem;
			IPropertyProxy proxy;
			object item;
			// With no parameter, the gizmo under the mouse is selected, or the Value of its
			// IPropertyProxy keyed "Object" if it has one; nothing happens when no gizmo is
			// hovered.
			if (e.Parameter == null)
			{
				if (_mouseOverGizmoResult != null && _mouseOverGizmoResult.Gizmo != null)
				{
					selection = AttachedServices.GetServiceByKey<ISelectionBehaviour>(e.Parameter, this);
					if (selection != null)
					{
						hoveredItem = _mouseOverGizmoResult.Gizmo;
						proxy = AttachedServices.GetServiceByKey<IPropertyProxy>("Object", _mouseOverGizmoResult.Gizmo);
						if (proxy != null)
							hoveredItem = proxy.Value;
						selection.SelectItem(hoveredItem, true);
					}
				}
			}
			else
			{
				// Designer3D.NullSceneElement is turned into null, so the selection service is
				// asked to select nothing.
				item = e.Parameter != Designer3D.NullSceneElement ? e.Parameter : null;
				selection = AttachedServices.GetServiceByKey<ISelectionBehaviour>(item, this);
				if (selection != null)
				{
					selection.SelectItem(item, true);
				}
			}
			_selecting = false;
		}

		#endregion

		#region Public Method(s)
		/// <summary>
		/// Steps run in order: track the gizmo, parent it, attach its services, link it to this
		/// host through IOverlayHostGizmoAttachment, notify the parent change, then refresh and lay
		/// out only this gizmo.
		/// </summary>
		public T AddGizmo<T>(T gizmo, params object[] services)
			where T : IGizmo3D
		{
			if (!(gizmo is Visual3D))
				throw new ArgumentException(string.Format(Exceptions.GizmoMustBeVisual3D, gizmo.GetType()), "gizmo");
			Visual3D gizmoVisual = gizmo as Visual3D;
			if (gizmoVisual == null)
				throw new ArgumentException(string.Format(Exceptions.GizmoMustBeVisual3D, gizmo));
			_gizmos.Add(gizmo);
			// A gizmo that already has a parent keeps it; it is still tracked and laid out, but
			// RemoveGizmoAt only detaches children of the gizmo host.
			if (VisualTreeHelper.GetParent(gizmoVisual) == null)
			{
				_PART_GizmoHost.Children.Add(gizmo as Visual3D);
			}
			AttachedServices.AddServices(gizmoVisual, services);
			IOverlayHostGizmoAttachment gizmoAttach = AttachedServices.GetService<IOverlayHostGizmoAttachment, OverlayHostAttachment>(this);
			gizmoAttach.AttachGizmo(this, gizmo);
			Viewport3DHelper.NofityParentChanged(gizmoVisual, true);
			Update(gizmo);
			return gizmo;
		}

		/// <summary>
		/// The cast to IGizmo3D throws InvalidCastException for other gizmo types, before the
		/// Visual3D check runs.
		/// </summary>
		T IOverlayHost.AddGizmo<T>(T gizmo, params object[] services)
		{
			return (T)this.AddGizmo((IGizmo3D)gizmo, services);
		}

		public void RemoveGizmo(IGizmo gizmo)
		{
			// A non-IGizmo3D gizmo throws; an IGizmo3D that is not in the list is ignored.
			if (!(gizmo is IGizmo3D))
				throw new ArgumentException(string.Format(Exceptions.GizmoMustBeGizmo3D, gizmo.GetType()), "gizmo");
			int index = _gizmos.IndexOf((IGizmo3D)gizmo);
			if (index >= 0)
				RemoveGizmoAt(index);
		}

		/// <summary>
		/// Reverses AddGizmo: removes the gizmo from the list, links it to a null host and clears
		/// OverlayProperty. An index out of range throws from the list indexer.
		/// </summary>
		public void RemoveGizmoAt(int index)
		{
			var gizmo = _gizmos[index];
			var gizmoVisual = gizmo as Visual3D;
			if (gizmoVisual == null)
				throw new ArgumentException(string.Format(Exceptions.GizmoMustBeVisual3D, gizmo));
			_gizmos.RemoveAt(index);
			IOverlayHostGizmoAttachment gizmoAttach = AttachedServices.GetService<IOverlayHostGizmoAttachment, OverlayHostAttachment>(this);
			gizmoAttach.AttachGizmo(null, gizmo);
			((DependencyObject)gizmo).ClearValue(OverlayServices.OverlayProperty);
			if (VisualTreeHelper.GetParent(gizmoVisual) == _PART_GizmoHost)
			{
				_PART_GizmoHost.Children.Remove(gizmoVisual);
				Viewport3DHelper.NofityParentChanged(gizmoVisual, false);
			}
		}

		/// <summary>
		/// Always removes index 0 so the index stays valid while the list shrinks; three gizmos
		/// take three calls.
		/// </summary>
		public void Clear()
		{
			while (_gizmos.Count > 0)
			{
				RemoveGizmoAt(0);
			}
		}

		public void Update()
		{
			Update(null);
		}

		IEnumerator<IGizmo> IEnumerable<IGizmo>.GetEnumerator()
		{
			foreach (IGizmo3D gizmo in _gizmos)
			{
				yield return gizmo;
			}
		}

		/// <summary>
		/// Enumerates the live list, so adding or removing a gizmo during a foreach makes the list
		/// enumerator throw; Update iterates a copy.
		/// </summary>
		public IEnumerator<IGizmo3D> GetEnumerator()
		{
			foreach (IGizmo3D gizmo in _gizmos)
			{
				yield return gizmo;
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		#endregion

		/// <summary>
		/// Gizmos are cleared on every viewport change, both when attaching and when detaching.
		/// Attaching swaps in the camera the provider derives from the new viewport's camera;
		/// passing null releases the overlay camera.
		/// </summary>
		protected override void SetViewport(Viewport3D currentViewport, Viewport3D newViewport)
		{
			base.SetViewport(currentViewport, newViewport);
			Clear();
			var attachment = AttachedServices.GetService<ICameraAttachmentProvider>(true, this);
			if (newViewport != null)
			{
				// This check follows Clear, so a camera that is not a ProjectionCamera throws
				// after the gizmos are already gone.
				if (!(newViewport.Camera is ProjectionCamera))
					throw new ArgumentException(Exceptions.OnlyAttachProjectionCamera);
				ApplyTemplate();
				// The camera tied to the previous viewport is let go before a new one is tied.
				if (currentViewport != null) attachment.ClearAttachedCamera(_PART_Viewport3D.Camera);
				_PART_Viewport3D.Camera = attachment.GetAttachedCamera(newViewport.Camera);
			}
			else attachment.ClearAttachedCamera(_PART_Viewport3D.Camera);
		}

		#region IDesignerOverlay3DInteraction
		Viewport3D IDesignerOverlay3DInteraction.Viewport
		{
			get { return _PART_Viewport3D; }
		}

		//this would be part of the gizmo/overlay
		private InteractiveResult _mouseOverGizmoResult;

		ContactPoint3D IDesignerOverlay3DInteraction.ContactPoint
		{
			get { return _mouseOverGizmoResult == null ? null : _mouseOverGizmoResult.ContactPoint; }
		}

		/// <summary>
		/// Gives the visual of the hit part and the gizmo, or an empty array when nothing is
		/// hovered.
		/// </summary>
		DependencyObject[] IDesignerOverlay3DInteraction.Objects
		{
			get
			{
				if (_mouseOverGizmoResult != null)
					return new DependencyObject[] { _mouseOverGizmoResult.ContactPoint.Visual, _mouseOverGizmoResult.Gizmo as DependencyObject };
				return new DependencyObject[0];
			}
		}

		Point IDesignerOverlay3DInteraction.ControllerPoint
		{
			get { return Mouse.GetPosition(_PART_Viewport3D); }
		}

		/// <summary>
		/// True only if the visual is flagged interactive, IsParent finds one of this host's gizmos
		/// above it, and that gizmo has an IInteractive3D service.
		/// </summary>
		bool IDesignerOverlay3DInteraction.HitTestVisible(Visual3D visual)
		{
			if (Designer3D.GetIsInteractive(visual))
			{
				Visual3D gizmoVisual;
				foreach (IGizmo3D gizmo in this)
				{
					gizmoVisual = Viewport3DHelper.IsParent(visual, new Visual3D[] { (Visual3D)gizmo });
					if (gizmoVisual != null && AttachedServices.HasService<IInteractive3D>(gizmoVisual))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Only mesh ray hits count. Gizmos are tried in list order, and the first whose
		/// IInteractive3D returns a part for the hit visual wins. The hit point is moved from the
		/// hit visual's space into that part's space to make the contact point.
		/// </summary>
		object IDesignerOverlay3DInteraction.GetTestResult(HitTestResult hitResult)
		{
			var result = hitResult as RayMeshGeometry3DHitTestResult;
			if (result == null)
				return null;

			IInteractive3D interactive;
			Visual3D interactivePart;
			Matrix3D transform;
			foreach (IGizmo3D gizmo in this)
			{
				interactive = AttachedServices.GetService<IInteractive3D>(gizmo);
				if (interactive != null)
				{
					interactivePart = interactive.HitTest(result.VisualHit);
					if (interactivePart != null)
					{
						transform = MatrixHelper.GetVisualToVisualTransform(hitResult.VisualHit, interactivePart);
						return new InteractiveResult() { Gizmo = gizmo, ContactPoint = new ContactPoint3D(interactivePart, transform.Transform(result.PointHit)) };
					}
				}
			}

			return null;
		}

		/// <summary>
		/// The hovered gizmo's IInteractive3D cursor, or null when nothing is hovered or the gizmo
		/// has no such service.
		/// </summary>
		protected void UpdateCursor()
		{
			Cursor nextCursor = null;
			if (_mouseOverGizmoResult != null)
			{
				IInteractive3D interactive = AttachedServices.GetService<IInteractive3D>(_mouseOverGizmoResult.Gizmo, this);
				if (interactive != null)
					nextCursor = interactive.Cursor;
			}
			Cursor = nextCursor;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// GetMouseOver is cast to this class's InteractiveResult; null passes, but any other
			// type makes the cast throw.
			_mouseOverGizmoResult = (InteractiveResult)GetMouseOver();
			UpdateCursor();
		}

		protected class InteractiveResult
		{
			public IGizmo3D Gizmo;
			public ContactPoint3D ContactPoint;
		}
		#endregion

		#region Private Helper(s)
		/// <summary>
		/// Two passes: every target gizmo is refreshed before any is laid out. Passing null updates
		/// all gizmos, iterating a copy rather than the live list.
		/// </summary>
		private void Update(IGizmo updateGizmo)
		{
			List<IGizmo3D> gizmos = new List<IGizmo3D>(this);
			if (updateGizmo == null)
			{
				foreach (var gizmo in gizmos)
				{
					AttachedServices.CallService<IRefreshNotify>(new object[] { gizmo }, (refresh) => refresh.Refresh());
				}
			}
			else AttachedServices.CallService<IRefreshNotify>(new object[] { updateGizmo }, (refresh) => refresh.Refresh());
			if (updateGizmo == null)
			{
				foreach (var gizmo in gizmos)
				{
					UpdateStratergy(gizmo);
				}
			}
			else UpdateStratergy(updateGizmo);
		}


		/// <summary>
		/// Skips gizmos that are not Visual3D or have no ILayout3DStrategy; a null desired
		/// transform is treated as identity.
		/// </summary>
		private void UpdateStratergy(IGizmo gizmo)
		{
			Visual3D gizmoVisual = gizmo as Visual3D;
			if (gizmoVisual == null)
				return;
			var layout = AttachedServices.GetService<ILayout3DStrategy>(gizmo, this);
			if (layout == null)
				return;
			var transform = layout.GetDesiredTransform(gizmoVisual) ?? Transform3D.Identity;
			// The transform is assigned only when the matrix differs, which avoids needless render
			// updates.
			bool unchanged = transform == gizmoVisual.Transform || transform.Value == (gizmoVisual.Transform ?? Transform3D.Identity).Value;
			if (!unchanged)
				gizmoVisual.Transform = transform;
		}
		#endregion
	}
}
