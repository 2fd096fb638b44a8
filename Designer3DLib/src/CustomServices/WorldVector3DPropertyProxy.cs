/*
 * Converts a vector between world space and the local space of Visual. SetValue maps a world
 * vector into local space and stores it; GetValue maps the stored local vector back to world
 * space. In both cases the stored value goes through the IPropertyProxy<Vector3D> service found
 * for this object.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using Designer3DLib.Services;
using WPFLibrary;
using AttachedServicesLib;

namespace Designer3DLib.CustomServices
{
	public class WorldVector3DPropertyProxy :
		PropertyProxy<Vector3D>,
		IWorldSpacePropertyProxy<Vector3D>
	{
		public static readonly DependencyProperty VisualProperty = DependencyProperty.Register(
			"Visual",
			typeof(Visual3D),
			typeof(WorldVector3DPropertyProxy),
			null);

		public WorldVector3DPropertyProxy()
		{
		}

		public WorldVector3DPropertyProxy(Visual3D visual, params object[] services)
		{
			AttachedServices.AddServices(this, services);
			Visual = visual;
		}

		#region Properties

		public Visual3D Visual
		{
			get { return (Visual3D)GetValue(VisualProperty); }
			set { SetValue(VisualProperty, value); }
		}

		#endregion

		public void SetValue(Viewport3D sourceViewport, Vector3D worldValue)
		{
			// Matrix3D.Transform on a Vector3D applies rotation and scale but not translation, so
			// a direction keeps its meaning when moved between spaces.
			var matrix = MatrixHelper.GetWorldToVisualTransform(Visual);
			var valueSetter = AttachedServices.GetService<IPropertyProxy<Vector3D>>(true, this);
			valueSetter.Value = matrix.Transform(worldValue);
		}

		public Vector3D GetValue(Viewport3D viewport)
		{
			var valueProvider = AttachedServices.GetService<IPropertyProxy<Vector3D>>(true, this);
			var matrix = MatrixHelper.GetVisualToWorldTransform(Visual);
			return matrix.Transform(valueProvider.Value);
		}
	}
}
