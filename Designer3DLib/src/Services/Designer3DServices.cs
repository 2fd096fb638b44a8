/*
 * Declares the selection, drag-and-drop and interactive-surface contracts used for 3D design. The
 * drag interfaces share one shape: DragStart returns whether a drag began, DragMove takes a
 * controller or viewport point, and DragDrop takes a flag telling whether the drag was cancelled,
 * with a Drop event carrying DragDropEventArgs. IDragOperation3D also exposes the surface being
 * dragged over, the contact point, and start, current and previous positions.
 * IDragOperation3DEffector is checked with IsSupported, set up with Init against an operation, and
 * then given that operation through OperationUpdate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;

namespace Designer3DLib.Services
{
	#region Mouse services

	public interface ISelectionBehaviour
	{
		bool SelectItem(object itemSelected, bool select);
		void Clear();
	}

	#endregion Mouse services

	#region IDragDropBehaviour
	public interface IDragDropBehaviour
	{
		bool DragStart(IGizmo draggingGizmo, Point controllerPoint);
		void DragDrop(bool cancelled);
		void DragMove(Point controllerPoint);

		event EventHandler Move;
		event EventHandler<DragDropEventArgs> Drop;
	}

	public interface IDragDropBehaviour3D
	{
		bool DragStart(object draggingObject, ContactPoint3D contactPoint, Point controllerPoint);
		void DragDrop(bool cancelled);

		void DragMove(Point controllerPoint);

		event EventHandler Move;
		event EventHandler<DragDropEventArgs> Drop;
	}
	#endregion

	#region IDragOperation3D

	public interface IDragOperation3D
	{
		IInteractiveSurface3D DragSurface { get; }
		bool DragStart(object objectDragged, ContactPoint3D contactPoint, Point viewportPoint);
		PointProvider3D DragMove(Point viewportPoint);
		PointProvider3D StartPosition { get; }
		PointProvider3D CurrentPosition { get; }
		PointProvider3D PreviousPosition { get; }
		ContactPoint3D ContactPoint { get; }
		void DragDrop(bool cancelled);

		event EventHandler<DragDropEventArgs> Drop;
	}

	#endregion IDragOperation3D

	#region IDragDropOperation3DEffect
	public interface IDragOperation3DEffector
	{
		bool IsSupported(object objectToEffect);
		bool Init(object effectedObject, IDragOperation3D operation);

		void OperationUpdate(IDragOperation3D operation);

		object Effector { get; }
		object EffectedObject { get; }
	}
	#endregion

	#region Post Drop Effectors 3D

	public interface IEffectorDragOperation3D
	{
		bool IsSupported(object objectToEffect);
	}

	#endregion Post Drop Effectors 3D

	#region IInteractiveSurface3D

	public interface IInteractive3D
	{
		Visual3D HitTest(Visual3D visual);
		Cursor Cursor { get; }
	}

	public interface IInteractiveSurface3D
	{
		bool Init(ContactPoint3D contactPoint);
		/// <summary>
		/// The nullable result lets a surface report no world position for a point, so callers must
		/// check HasValue before using it.
		/// </summary>
		Nullable<Point3D> GetWorldPosition(Point controllerPoint);
	}

	#endregion IInteractiveSurface3D
}
