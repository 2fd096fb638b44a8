using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using Designer3DLib.Services;
using WPFLibrary;
using AttachedServicesLib;

namespace Designer3DLib.CustomServices
{
	/// <summary>
	/// Represents a surface that is set parallel to the view and at the same depth as the initial contact point. 
	/// </summary>
	public class WorldInteractiveSurface : IInteractiveSurface3D
	{
		#region IInteractiveSurface3D Members

		private Viewport3D _viewport;
		private double _viewportZ;

		public bool Init(ContactPoint3D contactPoint)
		{
			// Only the contact point's viewport depth is kept, so every later drag point lands at
			// that same depth and the surface stays parallel to the view.
			_viewportZ = MatrixHelper.GetVisualToViewportTransform(contactPoint.Visual, out _viewport).Transform(contactPoint.Point).Z;
			return true;
		}

		public Point3D? GetWorldPosition(Point controllerPoint)
		{
			return MatrixHelper.GetViewportToWorldTransform(_viewport).Transform(new Point3D(controllerPoint.X, controllerPoint.Y, _viewportZ));
		}

		#endregion
	}
}
