/*
 * Overlay that hit-tests the attached viewport itself rather than a separate gizmo viewport. Every
 * visual flagged interactive by Designer3D counts, and what it reports is physics bodies. Each
 * mouse move stores the mesh hit from GetMouseOver as a contact point, which the
 * IDesignerOverlay3DInteraction members then read.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using WPFLibrary;
using Designer3DLib.Services;
using Designer3DLib.DefaultServices;
using AttachedServicesLib;
using System.Physics.RidgedBody.NewtonDynamics;

namespace Designer3DLib.CustomServices
{
	/// <summary>
	/// This is an Overlay class responsible for drawing and hit testing custom gizmo's you require
	/// </summary>
	public class ViewportOverlay : ViewportAttachmentBase, IDesignerOverlay3DInteraction
	{
		static ViewportOverlay()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ViewportOverlay), new FrameworkPropertyMetadata(typeof(ViewportOverlay)));
		}

		public ViewportOverlay()
		{

		}

		public ViewportOverlay(Viewport3D viewport, params object[] services)
			:base(viewport, services)
		{

		}

		Viewport3D IDesignerOverlay3DInteraction.Viewport
		{
			get { return Viewport; }
		}

		//this would be part of the gizmo/overlay
		private InteractiveResult _mouseOverResult;

		ContactPoint3D IDesignerOverlay3DInteraction.ContactPoint
		{
			get { return _mouseOverResult == null ? null : _mouseOverResult.ContactPoint; }
		}

		DependencyObject[] IDesignerOverlay3DInteraction.Objects
		{
			get
			{
				if (_mouseOverResult != null)
				{
					// The hit visual is cast to ModelVisual3D, and the Body that GetBodyInherited
					// returns for it is the one object reported.
					var visual = _mouseOverResult.ContactPoint.Visual as ModelVisual3D;
					return new DependencyObject[] { visual.GetBodyInherited() };
				}
				return new DependencyObject[0];
			}
		}

		Point IDesignerOverlay3DInteraction.ControllerPoint
		{
			get { return Mouse.GetPosition(Viewport); }
		}

		/// <summary>
		/// No gizmo ownership is needed here; the IsInteractive flag alone decides.
		/// </summary>
		bool IDesignerOverlay3DInteraction.HitTestVisible(Visual3D visual)
		{
			if (Designer3D.GetIsInteractive(visual))
				return true;
			return false;
		}

		object IDesignerOverlay3DInteraction.GetTestResult(HitTestResult hitResult)
		{
			var result = hitResult as RayMeshGeometry3DHitTestResult;
			if (result == null)
				return null;
			// Any mesh hit becomes a contact point built from the whole hit result; other kinds of
			// hit give null.
			return new InteractiveResult() { ContactPoint = new GeometryContactPoint3D(result) };
		}

		#region Selection
		/// <summary>
		/// Left empty, so the base handler is not called and this overlay performs no selection.
		/// </summary>
		protected override void OnSelectItemExecuted(object sender, ExecutedRoutedEventArgs e)
		{
		}
		#endregion

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			_mouseOverResult = (InteractiveResult)GetMouseOver();
		}

		protected class InteractiveResult
		{
			public ContactPoint3D ContactPoint;
		}
	}
}
