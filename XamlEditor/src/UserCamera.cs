/*
 * Serializable holder for a camera's position, look direction and up direction, set all at once by
 * the constructor or one property at a time.
 */
using System;
using System.Windows.Media.Media3D;

namespace XamlEditor
{
	[Serializable]
	public class UserCamera
	{
		public UserCamera()
		{
		}

		public UserCamera(Point3D position, Vector3D lookDirection, Vector3D upDirection)
		{
			Position = position;
			LookDirection = lookDirection;
			UpDirection = upDirection;
		}

		public Point3D Position { get; set; }
		public Vector3D LookDirection { get; set; }
		public Vector3D UpDirection { get; set; }
	}
}
