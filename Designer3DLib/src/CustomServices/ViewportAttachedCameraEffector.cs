/*
 * Lets a drag operation move the camera of the viewport attached to the dragged object. The
 * abstract base accepts any object that has an IViewport3DAttachment service. On each update it
 * passes the viewport, its camera and the drag's world-space XY delta to OnUpdateCamera. The pan
 * subclass turns that delta into a camera translation.
 */
using System.Windows.Media.Media3D;
using WPFLibrary;
using System.Windows.Controls;
using AttachedServicesLib;
using System.Windows;
using Designer3DLib.Services;

namespace Designer3DLib.CustomServices
{
	public abstract class ViewportAttachedCameraEffector : DependencyObject, IDragOperation3DEffector
	{
		#region base class

		private object _effectedObject;

		#region IDragOperation3DEffector Members

		public virtual bool IsSupported(object objectToEffect)
		{
			return AttachedServices.HasService<IViewport3DAttachment>(objectToEffect);
		}

		/// <summary>
		/// Always succeeds; the attachment is only looked up on each update.
		/// </summary>
		public virtual bool Init(object effectedObject, IDragOperation3D operation)
		{
			_effectedObject = effectedObject;
			return true;
		}

		public virtual void OperationUpdate(IDragOperation3D operation)
		{
			IViewport3DAttachment	viewport3DAttachment	=	AttachedServices.GetService<IViewport3DAttachment>(true, _effectedObject);
			// The cast throws if the viewport's camera is not a ProjectionCamera.
			OnUpdateCamera(	viewport3DAttachment.Viewport,
									(ProjectionCamera)viewport3DAttachment.Viewport.Camera,
									(operation.CurrentPosition - operation.PreviousPosition).WorldPosition.ToVectorXY()	);
		}

		/// <summary>
		/// Always null, since the camera is changed directly rather than through a proxy.
		/// </summary>
		public object Effector
		{
			get { return null; }
		}

		public object EffectedObject
		{
			get { return _effectedObject; }
		}

		protected abstract void OnUpdateCamera(	Viewport3D viewport, ProjectionCamera camera,
																Vector mouseDelta	);
		#endregion

		#endregion
	}

	public class ViewportCameraPanEffector : ViewportAttachedCameraEffector
	{
		#region base class

		protected override void OnUpdateCamera(	Viewport3D viewport, ProjectionCamera camera,
																Vector mouseDelta)
		{
			//
			//	??? Panning Sensitivity
			//
			Point	sensitivity	=	new Point(15 / viewport.ActualWidth, 15 / viewport.ActualHeight);

			//
			//	Try to pan the camera so that the left/right and up/down vectors exist at 90 degress to the view direction
			//
			Matrix3D	inverseDirectionMatrix	=	MatrixHelper.CreateDirectionMatrix(camera.LookDirection, camera.UpDirection);
			Vector3D	delta							=	inverseDirectionMatrix.Transform(new Vector3D(mouseDelta.X * sensitivity.X, mouseDelta.Y * sensitivity.Y, 0));
			// Only Position changes and LookDirection stays the same, so the camera slides without
			// turning.
			camera.Position	+=	delta;
		}

		#endregion

	}
}
