using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using Designer3DLib.Services;
using AttachedServicesLib;
namespace Designer3DLib.CustomServices
{
	/// <summary>
	/// Defines drag and drop behaviour of a 3D element.  This class allows a user to set up
	/// different operations on the dragging of 3D elements, using a IDragOperation3D.
	/// Example usage:
	/// 
	/// 1. Setup services to listen out for when a user is about to start dragging an gizmo/overlay.
	/// First using the key GizmoAttribKey.DragOperation
	/// ov.AttachService(GizmoAttribKey.DragOperation, new IDragOperation3D(
	///		(services) => {
	///			//don't need to check key as coming from gizmo key
	///			var gizmo = AttachedServices.GetService(services, typeof(IGizmo3D)) as IGizmo3D;
	///			return gizmo != null ? gizmo.DragOperation : null;
	///		}
	///	));
	///	where the gizmo has a DragOperation setting up per gizmo
	///	
	///	2. Then using some default settings providers
	///	ov.AttachService(new DefaultDragOperation3D(true));
	///
	///	3. Then start a drag operation, eg when the user is draggin with the mouse
	///	// DragStart
	///	ds = new OperationDragDropBehaviour3D(visualSelected, hitTestResult.ContactPoint, mouseposition, this, ov);
	///	// DragMove
	///	ds.DragMove(mousePosition);
	///	// DragDrop
	///	ds.DragDrop(cancelled);
	///	
	/// </summary>
	/// <example>
	/// // Attachment settings:
	/// // designer3d.Attach(..);
	///	// ov.AttachServce(GizmoAttribKey.DragOperation, ...);
	///	// ov.AttachServce(new ...)
	///	
	///	// When drag with mouse, start drag and drop behaviour
	///	ds = new OperationDragDropBehaviour3D(visualSelected, hitTestResult.ContactPoint, mouseposition, this, ov);
	///	
	///	// ... on mouse move
	///	ds.DragMove(mousePosition);
	///	
	///	// ... drop behaviour
	///	ds.DragDrop(cancelled);
	/// </example>
	public class OperationDragDropBehaviour3D : DependencyObject, IDragDropBehaviour3D
	{
		private IDragOperation3D _operation;
		private object _draggingObject;
		private DependencyObject _dragHandle;

		public OperationDragDropBehaviour3D()
		{

		}

		/// <summary>
		/// Attaches the services before starting, because the drag operation is looked up through
		/// them.
		/// </summary>
		public OperationDragDropBehaviour3D(DependencyObject draggingObject, ContactPoint3D contactPoint, Point controllerPoint, params object[] services)
		{
			AttachedServices.AddServices(this, services);
			DragStart(draggingObject, contactPoint, controllerPoint);
		}

		public bool DragStart(object draggingObject, ContactPoint3D contactPoint, Point controllerPoint)
		{
			if (draggingObject == null)
				throw new ArgumentNullException("draggingObject");
			// A behaviour runs one drag at a time; starting again while an operation is held is
			// reported as a service already in use.
			AttachedServices.AssertServiceInUse(_operation != null, this);
			_draggingObject = draggingObject;
			// A drag can start without a contact point, in which case there is no handle visual to
			// key the operation lookup.
			_dragHandle = contactPoint == null ? null : contactPoint.Visual;
			bool result = false;
			_operation = AttachedServices.GetService<IDragOperation3D>(_dragHandle, draggingObject, this);
			if (_operation != null)
				result = _operation.DragStart(SelectionServices.GetSelectedItem(draggingObject as DependencyObject) ?? draggingObject, contactPoint, controllerPoint);
			// A refused or missing operation leaves no state behind, so DragMove and DragDrop do
			// nothing but raise their events.
			if (!result)
				Clear();
			return result;
		}

		public void DragDrop(bool cancelled)
		{
			// Drop is raised even when no operation was found, and state is always cleared
			// afterwards so the behaviour can be reused.
			if (_operation != null)
				_operation.DragDrop(cancelled);
			if (Drop != null)
				Drop(this, new DragDropEventArgs(cancelled, _draggingObject));
			Clear();
		}

		public void DragMove(Point controllerPoint)
		{
			if (_operation != null)
				_operation.DragMove(controllerPoint);
			if (Move != null)
				Move(this, EventArgs.Empty);
		}

		public event EventHandler Move;
		public event EventHandler<DragDropEventArgs> Drop;

		private void Clear()
		{
			_operation = null;
			_dragHandle = null;
			_draggingObject = null;
		}
	}
}
