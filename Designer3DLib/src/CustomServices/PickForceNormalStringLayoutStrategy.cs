/*
 * Positions a string gizmo along a pick-force normal. It projects two points into the viewport:
 * the force's body attachment point, and the point one normal vector away from it. It passes both
 * to the IStringGizmo that this strategy is attached to. The feedback object comes from the
 * constructor or from the dependency property, and the constructor registers any extra services on
 * the instance.
 */
using System.Windows;
using AttachedServicesLib;
using WPFLibrary;
using Designer3DLib.Services;

namespace Designer3DLib.CustomServices
{
    public class PickForceNormalStringLayoutStrategy : DependencyObject, ILayout2DStrategy
    {
        public PickForceNormalStringLayoutStrategy()
            : base()
        { }
        /// <summary>
        /// The services are registered before the feedback is set, so they are already in place
        /// when PickForceFeedback is assigned.
        /// </summary>
        public PickForceNormalStringLayoutStrategy(IPickForce3DFeedback pickForceFeedback, params object[] services)
        {
            AttachedServices.AddServices(this, services);
            PickForceFeedback = pickForceFeedback;
        }

        #region PickForceEffectorFeedback

        public static readonly DependencyProperty PickForceEffectorFeedbackProperty = DependencyProperty.Register("PickForceFeedback", typeof(IPickForce3DFeedback), typeof(PickForceNormalStringLayoutStrategy), null);

        public IPickForce3DFeedback PickForceFeedback
        {
            get { return (IPickForce3DFeedback)GetValue(PickForceEffectorFeedbackProperty); }
            set { SetValue(PickForceEffectorFeedbackProperty, value); }
        }


        #endregion

        #region ILayout2DStratergy Members

        /// <summary>
        /// Returns null on every path. Its real work is the side effect of updating the attached
        /// string gizmo, and that happens only while feedback is set.
        /// </summary>
        public Point? GetDesiredPosition(Size size)
        {
            if (PickForceFeedback != null)
            {
                // Both rectangles have zero size and mark single points: desiredRect is the
                // projected tip of the normal, and gizmoRect is the projected attachment point.
                Rect desiredRect = new Rect((PickForceFeedback.BodyAttachmentPosition + PickForceFeedback.NormalVector).ViewportPoint.ToPointXY(), new Size());
                Rect gizmoRect = new Rect(PickForceFeedback.BodyAttachmentPosition.ViewportPoint.ToPointXY(), new Size());

                IStringGizmo stringGizmo = this.AssertType<IStringGizmo>(AttachedServices.GetAttachedObject(this));
                stringGizmo.Update(desiredRect, gizmoRect);
            }
            return null;
        }

        public void ResolveIntersecion(ref Rect rectA, ref Rect rectB)
        {
        }

        #endregion
    }
}
