/*
 * A 3D gizmo that marks a Body's centre of mass. Refresh builds a group transform from the centre
 * of mass and a 0.1 factor, then appends the body's own transform. The body comes from the
 * constructor or, on attachment to an overlay host, from the object the gizmo is attached to. The
 * gizmo shows a hand cursor and hit-tests through Viewport3DHelper.IsParent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Timers;
using AttachedServicesLib;
using WPFLibrary;
using System.Windows.Input;
using System.Physics.RidgedBody.NewtonDynamics;
using Designer3DLib.Services;
using System.Diagnostics.Contracts;
using System.Physics.Helpers;
using Designer3DLib.CustomServices;

namespace Designer3DLib.Gizmos3D
{
    // Interaction logic for CenterOfMassGizmo.xaml
    public partial class CenterOfMassGizmo :
        IGizmo3D,
        IInteractive3D,
        IOverlayHostGizmoAttachment,
        IRefreshNotify
    {
        public static readonly DependencyProperty BodyProperty = DependencyProperty.RegisterAttached("Body", typeof(Body), typeof(Designer3D));
        public Body Body
        {
            get { return (Body)GetValue(BodyProperty); }
            set { SetValue(BodyProperty, value); }
        }

        #region Ctor
        public CenterOfMassGizmo()
            : base()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Body is set before the XAML content loads.
        /// </summary>
        public CenterOfMassGizmo(Body body)
        {
            Body = body;
            InitializeComponent();
        }
        #endregion

        #region Implementation of IInteractive3D
        Visual3D IInteractive3D.HitTest(Visual3D visual)
        {
            return Viewport3DHelper.IsParent(visual, this);
        }

        Cursor IInteractive3D.Cursor
        {
            get { return Cursors.Hand; }
        }
        #endregion


        #region IGizmo3D Members
        public void Refresh()
        {
            // Without a body, the current Transform is left unchanged.
            if (Body == null)
                return;

            Transform3DGroup transform = Transform3DHelper.CreateTransformTSGroup((Vector3D)Body.CenterOfMass, 0.1);
            // Children of a Transform3DGroup apply in order, so the body's transform acts after
            // the centre-of-mass placement.
            transform.Children.Add(Body.Transform);
            // Only a changed matrix replaces Transform. Repeated refreshes of a still body leave
            // it alone.
            if (Transform.Value != transform.Value)
                Transform = transform;
        }

        void IOverlayHostGizmoAttachment.AttachGizmo(IOverlayHost host, IGizmo gizmo)
        {
            // The attached object is read with `as`, so an object that is not a Body sets Body to
            // null. A null host leaves Body as it was.
            if (host != null)
                Body = AttachedServices.GetAttachedObject(this) as Body;
        }
        #endregion
    }
}
