/*
 * Runs one 3D drag. DragStart finds the interactive surface for the dragged object, adds it to the
 * overlay when it is a gizmo, initialises it at the contact point, records the start position and
 * keeps an effector that supports the object. Each DragMove maps a viewport point onto that
 * surface, holding locked axes at their start values in the surface's local space, and hands the
 * operation to the effector. DragDrop disposes the surface visual, removes the gizmo, raises Drop,
 * runs the EndDrag command on the designer and resets the fields that DragStart set.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using Designer3DLib.Resources;
using Designer3DLib.Services;
using WPFLibrary;
using AttachedServicesLib;

namespace Designer3DLib.CustomServices
{
	public class EffectorDragOperation3D :
		DependencyObject,
		IDragOperation3D,
		IEffectorDragOperation3D
	{
		/// <summary>
		/// When a lock is set, that local coordinate of every later point is held at the start
		/// position's value. The start point itself is never locked.
		/// </summary>
		public static readonly DependencyProperty LockXProperty = DependencyProperty.Register(
			"LockX", typeof(bool), typeof(EffectorDragOperation3D), new PropertyMetadata(false));

		public static readonly DependencyProperty LockYProperty = DependencyProperty.Register(
			"LockY", typeof(bool), typeof(EffectorDragOperation3D), new PropertyMetadata(false));

		public static readonly DependencyProperty LockZProperty = DependencyProperty.Register(
			"LockZ", typeof(bool), typeof(EffectorDragOperation3D), new PropertyMetadata(false));

		/// <summary>
		/// Callers can only read the positions; this class and its subclasses set them through the
		/// keys.
		/// </summary>
		protected static readonly DependencyPropertyKey StartPositionPropertyKey = DependencyProperty.RegisterReadOnly(
			"StartPosition", typeof(PointProvider3D), typeof(EffectorDragOperation3D), null);

		public static readonly DependencyProperty StartPositionProperty = StartPositionPropertyKey.DependencyProperty;

		protected static readonly DependencyPropertyKey CurrentPositionPropertyKey = DependencyProperty.RegisterReadOnly(
			"CurrentPosition", typeof(PointProvider3D), typeof(EffectorDragOperation3D), null);

		public static readonly DependencyProperty CurrentPositionProperty = CurrentPositionPropertyKey.DependencyProperty;

		protected static readonly DependencyPropertyKey PreviousPositionPropertyKey = DependencyProperty.RegisterReadOnly(
			"PreviousPosition", typeof(PointProvider3D), typeof(EffectorDragOperation3D), null);

		public static readonly DependencyProperty PreviousPositionProperty = PreviousPositionPropertyKey.DependencyProperty;

		/// <summary>
		/// DragStart sets these fields and Clear resets them, so they are null outside a started
		/// drag.
		/// </summary>
		private IInteractiveSurface3D _dragSurface;
		private object _objectEffected;
		private IDragOperation3DEffector _effector;
		private ContactPoint3D _contactPoint;
		private EventHandler<DragDropEventArgs> _drop;
		private Viewport3D _viewport;

		public EffectorDragOperation3D()
		{
		}

		/// <summary>
		/// The bool from DragStart is dropped here; a start that returned false shows up as a null
		/// DragSurface.
		/// </summary>
		public EffectorDragOperation3D(object objectDragged, ContactPoint3D contactPoint, Point viewportPoint, params object[] services)
		{
			AttachedServices.AddServices(this, services);
			DragStart(objectDragged, contactPoint, viewportPoint);
		}

		#region Properties

		[DefaultValue(false)]
		public bool LockX
		{
			get { return (bool)GetValue(LockXProperty); }
			set { SetValue(LockXProperty, value); }
		}

		[DefaultValue(false)]
		public bool LockY
		{
			get { return (bool)GetValue(LockYProperty); }
			set { SetValue(LockYProperty, value); }
		}

		[DefaultValue(false)]
		public bool LockZ
		{
			get { return (bool)GetValue(LockZProperty); }
			set { SetValue(LockZProperty, value); }
		}

		public PointProvider3D StartPosition
		{
			get { return (PointProvider3D)GetValue(StartPositionProperty); }
			protected set { SetValue(StartPositionPropertyKey, value); }
		}

		public PointProvider3D CurrentPosition
		{
			get { return (PointProvider3D)GetValue(CurrentPositionProperty); }
			protected set { SetValue(CurrentPositionPropertyKey, value); }
		}

		public PointProvider3D PreviousPosition
		{
			get { return (PointProvider3D)GetValue(PreviousPositionProperty); }
			protected set { SetValue(PreviousPositionPropertyKey, value); }
		}

		/// <summary>
		/// Chosen in DragStart and passed to every PointProvider3D this operation creates; it may
		/// be null.
		/// </summary>
		public Viewport3D Viewport
		{
			get { return _viewport; }
			private set { _viewport = value; }
		}

		#endregion

		#region IDragOperation3D Members

		/// <summary>
		/// Returns false when no surface is found, when the surface rejects the contact point, or
		/// when the effector does not support or rejects the object.
		/// </summary>
		public bool DragStart(object objectDragged, ContactPoint3D contactPoint, Point viewportPoint)
		{
			if (objectDragged == null)
				throw new ArgumentNullException("objectDragged");

			// _effector is non-null from a successful DragStart until DragDrop or a failed start
			// clears it.
			AttachedServices.AssertServiceInUse(_effector != null, this);

			_objectEffected = objectDragged;
			_contactPoint = contactPoint;
			_dragSurface = AttachedServices.GetService<IInteractiveSurface3D>(true, objectDragged, this);

			if (_dragSurface == null)
				return false;

			// The gizmo is added before Init, and every failure path and DragDrop remove it again.
			var gizmo3D = _dragSurface as IGizmo3D;
			if (gizmo3D != null)
			{
				((IOverlayHost)OverlayServices.GetOverlayInherited((DependencyObject)objectDragged)).AddGizmo(gizmo3D);
			}

			var result = _dragSurface.Init(contactPoint);
			if (result)
			{
				// The viewport is looked up in order: the designer interaction service, then the
				// helper on the dragged object, then the contact point's visual.
				Viewport3D viewport = null;
				var designerInteraction = AttachedServices.GetService<IDesignerOverlay3DInteraction>(objectDragged);
				if (designerInteraction != null)
					viewport = designerInteraction.Viewport;
				if (viewport == null)
					viewport = Viewport3DHelper.GetViewport((DependencyObject)objectDragged);
				if (viewport == null)
					viewport = contactPoint != null ? contactPoint.Visual.GetViewport() : null;
				Viewport = viewport;

				// StartPosition is cleared first, so this point takes no axis locks from an earlier
				// drag, and a miss on the surface throws instead of falling back.
				StartPosition = null;
				// A throw here, from a miss or from a missing effector, still removes the gizmo
				// and clears the surface before it is passed on.
				try
				{
					StartPosition = CreatePositionProvider(viewportPoint);
					// CurrentPosition begins equal to StartPosition, so the first DragMove returns
					// the start point as PreviousPosition.
					CurrentPosition = StartPosition;
					var effector = AttachedServices.GetService<IDragOperation3DEffector>(true, _dragSurface, objectDragged, this);
					// Because of the short-circuit, Init is not called for an object the effector
					// does not support. The effector is kept only on success.
					result = effector.IsSupported(objectDragged) && effector.Init(objectDragged, this);
					if (result)
						_effector = effector;
				}
				catch
				{
					if (gizmo3D != null)
						gizmo3D.GetHost().RemoveGizmo(gizmo3D);
					Clear();
					throw;
				}
			}

			// The fields are cleared here, but StartPosition, CurrentPosition and Viewport keep
			// the values they were given.
			if (!result)
			{
				if (gizmo3D != null)
					gizmo3D.GetHost().RemoveGizmo(gizmo3D);
				Clear();
			}

			return result;
		}

		/// <summary>
		/// Returns the previous point, not the new one. For example, after a start at S, moves to A
		/// and then B return S and then A. Without an effector the positions still update but
		/// nothing is applied.
		/// </summary>
		public PointProvider3D DragMove(Point viewportPoint)
		{
			PreviousPosition = CurrentPosition;
			CurrentPosition = CreatePositionProvider(viewportPoint);
			if (_effector != null)
				_effector.OperationUpdate(this);
			return PreviousPosition;
		}

		public void DragDrop(bool cancelled)
		{
			// The surface and gizmo are removed before Drop is raised. Handlers still receive the
			// dragged object, because Clear runs last.
			var visual = _dragSurface as Visual3D;
			Viewport3DHelper.Dispose(visual);
			var gizmo3D = _dragSurface as IGizmo3D;
			if (gizmo3D != null)
				gizmo3D.GetHost().RemoveGizmo(gizmo3D);

			if (_drop != null)
				_drop(this, new DragDropEventArgs(cancelled, _objectEffected));

			// EndDrag gets the effector as its parameter and runs only when a designer is found
			// and the command allows it.
			var designer = this.GetDesigner();
			if (designer != null)
				if (OverlayCommands.EndDrag.CanExecute(_effector, designer))
				{
					OverlayCommands.EndDrag.Execute(_effector, designer);
				}

			Clear();
		}

		public IInteractiveSurface3D DragSurface
		{
			get { return _dragSurface; }
		}

		#endregion

		#region IDragOperation3D Members

		/// <summary>
		/// These explicit members forward to the public properties; ContactPoint is exposed only
		/// through the interface.
		/// </summary>
		PointProvider3D IDragOperation3D.StartPosition
		{
			get { return StartPosition; }
		}

		PointProvider3D IDragOperation3D.CurrentPosition
		{
			get { return CurrentPosition; }
		}

		PointProvider3D IDragOperation3D.PreviousPosition
		{
			get { return PreviousPosition; }
		}

		ContactPoint3D IDragOperation3D.ContactPoint
		{
			get { return _contactPoint; }
		}

		#endregion

		#region IDragOperation3D Members

		public event EventHandler<DragDropEventArgs> Drop
		{
			add { _drop += value; }
			remove { _drop -= value; }
		}

		#endregion

		/// <summary>
		/// When the surface misses, the last CurrentPosition is returned unchanged, so the drag
		/// stays where it was. Before any start point exists, a miss throws instead. With a start
		/// point, the hit is moved into the surface's local space, locked coordinates are copied
		/// from the start, and the result is moved back to world space. For example, with LockY
		/// set, a local start of (1,2,3) and a local hit of (4,5,6) give (4,2,6).
		/// </summary>
		private PointProvider3D CreatePositionProvider(Point viewportPoint)
		{
			var maybeWorldPoint = _dragSurface.GetWorldPosition(viewportPoint);
			if (!maybeWorldPoint.HasValue)
			{
				if (StartPosition == null)
					throw new InvalidOperationException(string.Format(Exceptions.DragOperationDidNotHitTestSurface, this, _dragSurface));
				return CurrentPosition;
			}
			var point = maybeWorldPoint.Value;

			if (StartPosition != null)
			{
				var matrix = MatrixHelper.GetWorldToVisualTransform(_dragSurface as Visual3D);
				var localPoint = matrix.Transform(point);

				var startPoint = StartPosition.GetLocalPosition(_dragSurface as Visual3D);
				if (LockX)
					localPoint.X = startPoint.X;
				if (LockY)
					localPoint.Y = startPoint.Y;
				if (LockZ)
					localPoint.Z = startPoint.Z;

				matrix = MatrixHelper.GetVisualToWorldTransform(_dragSurface as Visual3D);
				point = matrix.Transform(localPoint);
			}

			return new PointProvider3D(Viewport, point);
		}

		#region IEffectorDragOperation3D Members

		/// <summary>
		/// Returns false when no effector service is found for this operation and the object.
		/// </summary>
		bool IEffectorDragOperation3D.IsSupported(object objectToEffect)
		{
			var effector = AttachedServices.GetService<IDragOperation3DEffector>(this, objectToEffect);
			return effector != null && effector.IsSupported(objectToEffect);
		}

		#endregion

		/// <summary>
		/// Positions and Viewport are left as they are.
		/// </summary>
		private void Clear()
		{
			_dragSurface = null;
			_effector = null;
			_objectEffected = null;
			_contactPoint = null;
		}
	}
}
