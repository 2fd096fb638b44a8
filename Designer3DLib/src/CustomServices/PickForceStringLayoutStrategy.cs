/*
 * Layout strategy for a string gizmo that never moves it. Each time the host asks for a desired
 * position, it projects the feedback's body attachment and source points to viewport 2D points. It
 * passes them as zero-size rects to the IStringGizmo it is attached to, then returns null.
 */
namespace Designer3DLib.CustomServices
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media.Media3D;
	using AttachedServicesLib;
	using Designer3DLib.Services;
	using WPFLibrary;

	public class PickForceStringLayoutStrategy : DependencyObject, ILayout2DStrategy
	{
		public PickForceStringLayoutStrategy()
        {
        }

		public PickForceStringLayoutStrategy(IPickForce3DFeedback pickForceFeedback, params object[] services)
		{
			AttachedServices.AddServices(this, services);
			PickForceFeedback = pickForceFeedback;
		}

		public static readonly DependencyProperty PickForceEffectorFeedbackProperty = DependencyProperty.Register("PickForceFeedback", typeof(IPickForce3DFeedback), typeof(PickForceStringLayoutStrategy));

		public IPickForce3DFeedback PickForceFeedback
		{
			get { return (IPickForce3DFeedback)GetValue(PickForceEffectorFeedbackProperty); }
			set { SetValue(PickForceEffectorFeedbackProperty, value); }
		}


		#region ILayout2DStrategy Members

		public Point? GetDesiredPosition(Size size)
		{
			// With no feedback set, nothing is updated.
			if (PickForceFeedback != null)
			{
				Rect bodyLocation = new Rect(PickForceFeedback.BodyAttachmentPosition.ViewportPoint.ToPointXY(), new Size());;
				Rect sourceLocation = new Rect(PickForceFeedback.SourcePosition.ViewportPoint.ToPointXY(), new Size());;

                // The attached object is the gizmo this strategy was added to as a service; it is
                // asserted to be an IStringGizmo.
                IStringGizmo stringGizmo = AttachedServices.AssertType<IStringGizmo>(this, AttachedServices.GetAttachedObject(this));
				stringGizmo.Update(bodyLocation, sourceLocation);
			}
			return null;
		}
		#endregion
	}
}
