/*
 * Draws a mesh as a wireframe that cannot be clicked. The wireframe is built once from the mesh's
 * points when the gizmo is constructed, and its line color follows the gizmo's Color property. An
 * Overlay3DOnBody service is attached for the same object, which is cast to Body, so passing a
 * mesh that is not a Body throws InvalidCastException.
 */
using System.Windows.Media.Media3D;
using System.Windows;
using System.Windows.Media;
using System.Physics.RidgedBody.NewtonDynamics;
using Designer3DLib.Services;
using AttachedServicesLib;
using Designer3DLib.CustomServices;

namespace Designer3DLib.Gizmos3D
{
	public class BodyHullGizmo : ModelVisual3D, IGizmo3D
	{
		public static readonly DependencyProperty ColorProperty =
			WPFLibrary.Primitives3D.ScreenSpaceLines3D.ColorProperty.AddOwner(typeof(BodyHullGizmo));
		public static readonly DependencyProperty BodyProperty =
			DependencyProperty.Register("Body", typeof(Body), typeof(BodyHullGizmo));

		public Color Color
		{
			get { return (Color)GetValue(ColorProperty); }
			set { SetValue(ColorProperty, value); }
		}

		public Body Body
		{
			get { return (Body)GetValue(BodyProperty); }
			set { SetValue(BodyProperty, value); }
		}

		public BodyHullGizmo(IMesh body)
		{
			// Marked non-interactive so that clicks on the wireframe are not taken as clicks on
			// the gizmo.
			Designer3D.SetIsInteractive(this, false);
			WPFLibrary.Primitives3D.ScreenSpaceLines3D lines = new WPFLibrary.Primitives3D.ScreenSpaceLines3D();
			lines.MakeWireframe(body.GetPoints());
			WPFLibrary.BindingHelper.SetBinding(lines, WPFLibrary.Primitives3D.ScreenSpaceLines3D.ColorProperty, this);
			Children.Add(lines);
			AttachedServices.AddServices(this, new Overlay3DOnBody((Body)body));
		}
	}
}
