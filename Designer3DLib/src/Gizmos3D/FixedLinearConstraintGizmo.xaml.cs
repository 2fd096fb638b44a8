/*
 * Shows a fixed linear constraint as a force arrow and a limit marker. DirectionTransform follows
 * the constraint's Direction two-way through a converter. Refresh scales the arrow by Force/50 and
 * places the marker at MaxForce/50. When a host attaches this gizmo, a 2D force readout is added
 * to the "Gizmos2D" overlay to track the arrow, and Refresh keeps its Force current; a null host
 * removes it. The gizmo also supplies an info panel for the constraint.
 */
using System.ComponentModel;
using System.Physics.RidgedBody.NewtonDynamics;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Media3D;
using AttachedServicesLib;
using Designer3DLib.CustomServices;
using Designer3DLib.Gizmos;
using Designer3DLib.Services;
using WPFLibrary;
using WPFLibrary.Converters;

namespace Designer3DLib.Gizmos3D
{
    public partial class FixedLinearConstraintGizmo : IOverlayHostGizmoAttachment, IProviderService<IInfoPanel>
    {
        /// <summary>
        /// Stays null until AttachGizmo is called with a host.
        /// </summary>
        ConstraintForceOverlayGizmo _forceOverlay;

        public Transform3D DirectionTransform
        {
            get { return (Transform3D)GetValue(DirectionTransformProperty); }
            set { SetValue(DirectionTransformProperty, value); }
        }
        public static readonly DependencyProperty DirectionTransformProperty =
            DependencyProperty.Register("DirectionTransform", typeof(Transform3D), typeof(FixedLinearConstraintGizmo), new PropertyMetadata(Transform3D.Identity));

        public FixedLinearConstraintGizmo(UserJoint joint,
                                          FixedLinearConstraint constraint
            )
            : base(joint, constraint)
        {
            InitializeComponent();

            // TwoWay, so changing DirectionTransform also writes Direction back through the
            // converter.
            BindingHelper.SetBinding(this, DirectionTransformProperty, constraint, FixedLinearConstraint.DirectionProperty,BindingMode.TwoWay, new DirectionToZTransform3DConverter());
        }

        public override void Refresh()
        {
            base.Refresh();

            // Expects the XAML arrow transform to be a Transform3DGroup with its scale as the
            // third child. For example, Force 25 gives scale 0.5.
            var transform3DGroup = (Transform3DGroup)_forceArrow.Transform;
            var scaleTransform3D = (ScaleTransform3D)transform3DGroup.Children[2];
            // The arrow collapses to scale 0 when neither the joint nor the constraint has a
            // positive MaxForce.
            if (Joint.MaxForce > 0 || Constraint.MaxForce > 0)
            {
                scaleTransform3D.ScaleX = scaleTransform3D.ScaleY = scaleTransform3D.ScaleZ = Constraint.Force / 50;
            }
            else
            {
                scaleTransform3D.ScaleX = scaleTransform3D.ScaleY = scaleTransform3D.ScaleZ = 0;
            }
            // The limit is divided by 50 like the arrow; e.g. MaxForce 100 gives an offset of 2.
            _limitTranslation.OffsetZ = (Constraint.MaxForce > 0 ? Constraint.MaxForce : Joint.MaxForce) / 50;
            // The readout is updated only after the overlay gizmo exists.
            if (_forceOverlay != null)
                _forceOverlay.Force = Constraint.Force;
        }

        /// <summary>
        /// Transform3DGroup applies children in order. The arrow is shrunk to 0.4, turned along
        /// Direction, and moved to the pivot, and then the base transform is applied.
        /// </summary>
        protected override Transform3D GetDesiredTransform(Visual3D overlayVisual)
        {
            return new Transform3DGroup
            {
                Children =
                    {
                        new ScaleTransform3D(.4, .4, .4),
                        DirectionTransform,
                        new TranslateTransform3D((Vector3D)Constraint.PivotPoint),
                        base.GetDesiredTransform(overlayVisual)
                    }
            };
        }

        #region IOverlayHostGizmoAttachment Members

        /// <summary>
        /// A non-null host adds the readout; a null host looks up the readout's current host and
        /// removes it from there.
        /// </summary>
        public void AttachGizmo(IOverlayHost host, IGizmo gizmo)
        {
            if (host != null)
            {
                _forceOverlay =
                    ((IOverlayHost)(IOverlay2DHost)host.Designer.GetOverlay("Gizmos2D", true)).
                        AddGizmo(new ConstraintForceOverlayGizmo(), new Overlay2DOnVisual3DStrategy(_forceArrow));
            }
            else
            {
                var oldHost = OverlayServices.GetHost(_forceOverlay);
                if (oldHost != null)
                    oldHost.RemoveGizmo(_forceOverlay);
            }
        }

        #endregion

        /// <summary>
        /// Narrows the base Constraint to FixedLinearConstraint; reading it throws if another
        /// constraint type is stored.
        /// </summary>
        public new FixedLinearConstraint Constraint
        {
            get { return (FixedLinearConstraint)base.Constraint; }
            set { base.Constraint = value; }
        }

        /// <summary>
        /// Builds a new panel for the current constraint on each request.
        /// </summary>
        public IInfoPanel GetService(object objectRequestingService)
        {
            return new FixedLinearConstraintInfoPanel(Constraint);
        }
    }
}
