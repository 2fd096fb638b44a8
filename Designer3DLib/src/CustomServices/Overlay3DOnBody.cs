/*
 * Layout strategy that puts an overlay at the Transform of the physics Body stored in its
 * dependency property, whatever visual is passed in. The Body must be set, by constructor or
 * property, before GetDesiredTransform is called.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using Designer3DLib.Services;
using AttachedServicesLib;
using System.Physics.RidgedBody.NewtonDynamics;

namespace Designer3DLib.CustomServices
{
	public class Overlay3DOnBody : DependencyObject, ILayout3DStrategy
	{
		public static readonly DependencyProperty BodyProperty = DependencyProperty.Register("Body", typeof(Body), typeof(Overlay3DOnBody));
		public Body Body
		{
			get { return (Body)GetValue(BodyProperty); }
			set { SetValue(BodyProperty, value); }
		}

		public Overlay3DOnBody()
		{

		}

		public Overlay3DOnBody(Body body, params object[] services)
		{
			AttachedServices.AddServices(this, services);
			Body = body;
		}

		public Transform3D GetDesiredTransform(Visual3D overlayVisual)
		{
			return Body.Transform;
		}
	}
}
