/*
 * Declares the service contracts that overlays and gizmos build on: designer binding and naming,
 * 3D hit-test interaction, viewport attachment, 2D and 3D layout strategies, gizmo attachment to a
 * host, untyped and typed property proxies, refresh, split-out and restore, string-gizmo line
 * layout, rectangle intersection, world-space values and transactions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Designer3DLib.Services
{
	#region Overlay Services

	public interface IDesignerOverlay
	{
		Designer3D Designer { get; set; }
		string Name { get; set; }
	}

	#endregion Overlay Services

	#region Mouse services

	public interface IDesignerOverlay3DInteraction
	{
		bool HitTestVisible(Visual3D visual);

		Object GetTestResult(HitTestResult hitResult);

		Viewport3D Viewport { get; }
		ContactPoint3D ContactPoint { get; }
		DependencyObject[] Objects { get; }
		Point ControllerPoint { get; }
	}

	#endregion Mouse services

	public interface IViewport3DAttachment
	{
		Viewport3D Viewport { get; set; }
	}

	public interface ILayout2DStrategy
	{
		/// <summary>
		/// The nullable result lets a strategy give no position for the given size.
		/// </summary>
		Point? GetDesiredPosition(Size size);
	}

	public interface ILayout3DStrategy
	{
		Transform3D GetDesiredTransform(Visual3D overlayVisual);
	}

	#region IOverlayHostGizmoAttachment
	public interface IOverlayHostGizmoAttachment
	{
		void AttachGizmo(IOverlayHost host, IGizmo gizmo);
	}
	#endregion

	#region IPropertyProxy
	public interface IPropertyProxy
	{
		Object Value { get; set; }
	}

	public interface IPropertyProxy<T> : IPropertyProxy
	{
		/// <summary>
		/// Hides the untyped Value with a typed one of the same name, so an implementation must
		/// provide both.
		/// </summary>
		new T Value { get; set; }
	}
	#endregion

	#region IRefreshNotify
	public interface IRefreshNotify
	{
		void Refresh();
	}
	#endregion

	public interface ISplitoutBehaviour
	{
		bool SplitOut(IOverlay2DHost host, IGizmo gizmo);
		bool CanRestore(IGizmo gizmo, Rect desiredRect, Rect gizmoRect);
		void Restore(IGizmo gizmo);
		void Update(IGizmo gizmo, Rect desiredRect, Rect gizmoRect);
	}

	#region IStringGizmo

	public interface IStringGizmo : IGizmo
	{
		void Update(Rect desiredRect, Rect gizmoRect);
	}

	public interface IStringLayoutStrategy
	{
		LinePoints GetPoints(Rect startRect, Rect endRect);
	}

	public interface IIntersectionStrategy2D
	{
		/// <summary>
		/// Both rectangles are passed by reference, so the strategy can change either one in place.
		/// </summary>
		void ResolveIntersecion(ref Rect rectA, ref Rect rectB);
	}

	#endregion IStringGizmo

	public interface IWorldSpacePropertyProxy<T>
	{
		/// <summary>
		/// SetValue names a source viewport and GetValue a destination viewport, so a value can be
		/// set from one view and read for another.
		/// </summary>
		void SetValue(Viewport3D sourceViewport, T worldValue);
		T GetValue(Viewport3D destinationViewport);
	}

	public interface ITransactionedOperation
	{
		bool BeginTransaction();
		void Commit();
	}
}
