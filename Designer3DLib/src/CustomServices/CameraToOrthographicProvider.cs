/*
 * Creates an orthographic camera whose transform, position, look direction and up direction are
 * bound to a source projection camera, and whose width is bound to this provider's Width. The new
 * view therefore follows the source camera as it moves. ClearAttachedCamera removes the four pose
 * bindings from a camera.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Media3D;
using Designer3DLib.Resources;
using Designer3DLib.Services;
using WPFLibrary;
using AttachedServicesLib;

namespace Designer3DLib.CustomServices
{
	public class CameraToOrthographicProvider : DependencyObject, ICameraAttachmentProvider
	{
		/// <summary>
		/// Width shares OrthographicCamera's Width property, so the binding in GetAttachedCamera
		/// links two instances of the same property.
		/// </summary>
		public static readonly DependencyProperty WidthProperty = OrthographicCamera.WidthProperty.AddOwner(typeof(CameraToOrthographicProvider));

		public CameraToOrthographicProvider()
		{
		}

		public CameraToOrthographicProvider(double width, params object[] services)
		{
			AttachedServices.AddServices(this, services);
			Width = width;
		}

		#region Properties

		/// <summary>
		/// Width of the view.
		/// </summary>
		public double Width
		{
			get { return (double)GetValue(WidthProperty); }
			set { SetValue(WidthProperty, value); }
		}

		#endregion

		#region ICameraAttachmentProvider Members

		public Camera GetAttachedCamera(Camera sourceCamera)
		{
			if (sourceCamera == null)
				throw new ArgumentNullException("sourceCamera");
			// Only a ProjectionCamera has Position and the two direction properties, so any other
			// camera is rejected before binding starts.
			if (!(sourceCamera is ProjectionCamera))
				throw new ArgumentException(Exceptions.OnlyAttachProjectionCamera);

			// FarPlaneDistance is set once and not bound, so the new camera clips at 200 whatever
			// the source camera uses.
			var result = new OrthographicCamera { FarPlaneDistance = 200 };
			result.SetBinding(Camera.TransformProperty, sourceCamera);
			result.SetBinding(ProjectionCamera.PositionProperty, sourceCamera);
			result.SetBinding(ProjectionCamera.LookDirectionProperty, sourceCamera);
			result.SetBinding(ProjectionCamera.UpDirectionProperty, sourceCamera);
			// The width comes from this provider and not from the source, so changing Width on the
			// provider resizes every camera it created.
			result.SetBinding(OrthographicCamera.WidthProperty, this);
			return result;
		}

		public void ClearAttachedCamera(Camera destCamera)
		{
			if (destCamera == null)
				throw new ArgumentNullException("destCamera");
			if (!(destCamera is ProjectionCamera))
				throw new ArgumentException(Exceptions.OnlyClearProjectionCamera);

			// These are the pose bindings set up by GetAttachedCamera.
			BindingOperations.ClearBinding(destCamera, Camera.TransformProperty);
			BindingOperations.ClearBinding(destCamera, ProjectionCamera.PositionProperty);
			BindingOperations.ClearBinding(destCamera, ProjectionCamera.LookDirectionProperty);
			BindingOperations.ClearBinding(destCamera, ProjectionCamera.UpDirectionProperty);
		}

		#endregion
	}
}
