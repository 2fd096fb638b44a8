/*
 * Builds a camera that mirrors a projection camera and later detaches it. GetAttachedCamera copies
 * the source's current values, then links the copy's transform, position, look direction and up
 * direction to the source, so moving the source moves the copy. ClearAttachedCamera removes those
 * same four links. Other settings, such as field of view, stay as they were when the copy was
 * made.
 */
using System;
using System.Windows;
using Designer3DLib.Services;
using WPFLibrary;
using System.Windows.Media.Media3D;
using System.Windows.Data;

namespace Designer3DLib.CustomServices
{
	public class CameraToCameraProvider : DependencyObject, ICameraAttachmentProvider
	{

		#region ICameraAttachmentProvider Members

		public Camera GetAttachedCamera(Camera sourceCamera)
		{
			if (sourceCamera == null)
				throw new ArgumentNullException("sourceCamera");
			// Only ProjectionCamera has the position and direction properties linked below, so any
			// other camera type is rejected before cloning.
			if (!(sourceCamera is ProjectionCamera))
				throw new ArgumentException(Resources.Exceptions.OnlyAttachProjectionCamera);
			// CloneCurrentValue gives a separate camera that holds a snapshot of the source. Only
			// the four properties linked next keep following the source afterwards.
			Camera result = sourceCamera.CloneCurrentValue();
			BindingHelper.SetBinding(result, Camera.TransformProperty, sourceCamera);
			BindingHelper.SetBinding(result, ProjectionCamera.PositionProperty, sourceCamera);
			BindingHelper.SetBinding(result, ProjectionCamera.LookDirectionProperty, sourceCamera);
			BindingHelper.SetBinding(result, ProjectionCamera.UpDirectionProperty, sourceCamera);
			return result;
		}

		public void ClearAttachedCamera(Camera destCamera)
		{
			if (destCamera == null)
				throw new ArgumentNullException("destCamera");
			if (!(destCamera is ProjectionCamera))
				throw new ArgumentException(Resources.Exceptions.OnlyClearProjectionCamera);
			// ClearBinding also drops the values the bindings supplied, so each property falls
			// back to its non-local value rather than keeping the last tracked one.
			BindingOperations.ClearBinding(destCamera, Camera.TransformProperty);
			BindingOperations.ClearBinding(destCamera, ProjectionCamera.PositionProperty);
			BindingOperations.ClearBinding(destCamera, ProjectionCamera.LookDirectionProperty);
			BindingOperations.ClearBinding(destCamera, ProjectionCamera.UpDirectionProperty);
		}


		#endregion
	}
}
