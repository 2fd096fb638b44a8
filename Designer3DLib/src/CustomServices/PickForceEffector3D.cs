/*
 * Drag effector that pulls a physics Body toward the drag point with a damped spring force. Init
 * records the operation and shows the optional "Force" and "Normal" string gizmos in the
 * designer's "Gizmos2D" overlay. It also stores the grab point in body-local coordinates, turns
 * off auto-pause, hooks ApplyForce and Drop, and unpauses the body. Each ApplyForce event then
 * adds a force and a torque, and Drop removes the gizmos, unhooks the events and restores
 * auto-pause. The IPickForce3DFeedback members give the string layouts their endpoints.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using Designer3DLib.Services;
using System.Physics.RidgedBody.NewtonDynamics;
using System.Physics.RidgedBody.NewtonDynamics.Api;
using AttachedServicesLib;

namespace Designer3DLib.CustomServices
{
    public class PickForceEffector3D : DependencyObject, IDragOperation3DEffector, IPickForce3DFeedback
    {
        /// <summary>
        /// Each of the three defaults (10, 0.1, 100) is multiplied by the body's mass in
        /// body_ApplyForce, so the resulting accelerations do not depend on mass.
        /// </summary>
        public static readonly DependencyProperty LinearDamperProperty = DependencyProperty.Register("LinearDamper", typeof(double), typeof(PickForceEffector3D), new PropertyMetadata(10.0));
        public static readonly DependencyProperty TorqueDamperProperty = DependencyProperty.Register("TorqueDamper", typeof(double), typeof(PickForceEffector3D), new PropertyMetadata(0.1));
        public static readonly DependencyProperty PickForceProperty = DependencyProperty.Register("PickForce", typeof(double), typeof(PickForceEffector3D), new PropertyMetadata(100.0));

        public double LinearDamper
        {
            get { return (double)GetValue(LinearDamperProperty); }
            set { SetValue(LinearDamperProperty, value); }
        }

        public double TorqueDamper
        {
            get { return (double)GetValue(TorqueDamperProperty); }
            set { SetValue(TorqueDamperProperty, value); }
        }

        public double PickForce
        {
            get { return (double)GetValue(PickForceProperty); }
            set { SetValue(PickForceProperty, value); }
        }

        /// <summary>
        /// Holds the body's AutoPause value from before the drag so that Drop can put it back.
        /// </summary>
        bool _autoPause;
        IDragOperation3D _operation = null;
        Point3D _localAttachment;
        /// <summary>
        /// Tracks the grab point given in body.Visual's local coordinates, and supplies the stretch
        /// origin and the string gizmo's body end.
        /// </summary>
        PointProvider3D _lastBodyAttachedPosition;
        VectorProvider3D _normalVector;
        IStringGizmo _stringGizmo;
        IStringGizmo _normalGizmo;

        /// <summary>
        /// Only bodies whose world is running can be dragged.
        /// </summary>
        public bool IsSupported(object objectToEffect)
        {
            Body body = objectToEffect as Body;
            return body != null && !body.World.IsPaused;
        }

        object _effectedObject;
        public bool Init(object effectedObject, IDragOperation3D operation)
        {
            _effectedObject = effectedObject;
            // _operation is non-null from Init until Drop, which is the in-use state passed to
            // this check.
            AttachedServices.AssertServiceInUse(_operation != null, this);
            Visual3DBodyBase body = AttachedServices.AssertType<Visual3DBodyBase>(this, effectedObject);
            IOverlay2DHost overlayHost = (IOverlay2DHost)OverlayServices.GetDesigner(body.Visual).GetOverlay("Gizmos2D");
            // Each string gizmo is looked up by key across the effector, the operation, the body
            // and its visual; a missing gizmo is simply not shown.
            _stringGizmo = AttachedServices.GetServiceByKey<IStringGizmo>("Force", this, operation, body, body.Visual);
            if (_stringGizmo != null)
            {
                overlayHost.AddGizmo(_stringGizmo, new PickForceStringLayoutStrategy(this));
            }

            _normalGizmo = AttachedServices.GetServiceByKey<IStringGizmo>("Normal", this, operation, body, body.Visual);
            if (_normalGizmo != null)
            {
                overlayHost.AddGizmo(_normalGizmo, new PickForceNormalStringLayoutStrategy(this));
            }

            _operation = operation;
            operation.Drop += _operation_Drop;
            // The inverted body transform maps the world start position into body-local space, so
            // the attachment stays on the same spot of the body as it moves and turns.
            Matrix3D invBodyMatrix = body.Transform.Value;
            invBodyMatrix.Invert();
            _lastBodyAttachedPosition = new PointProvider3D(body.Visual, operation.StartPosition.GetLocalPosition(body.Visual));
            _localAttachment = invBodyMatrix.Transform(operation.StartPosition.WorldPosition);
            GeometryContactPoint3D contactPoint = operation.ContactPoint as GeometryContactPoint3D;
            // No normal is tracked when the contact is not on geometry, so NormalVector is
            // null.
            _normalVector = null;
            if(contactPoint != null)
                _normalVector = new VectorProvider3D(contactPoint.Visual, contactPoint.GetVisualNormal());
            // Auto-pause is switched off so the body keeps getting ApplyForce calls during the
            // drag.
            _autoPause = body.AutoPause;
            body.AutoPause = false;
            body.ApplyForce += body_ApplyForce;
            body.UnPause();
            return true;
        }

        public void OperationUpdate(IDragOperation3D operation)
        {
        }

        public object Effector
        {
            get { return null; }
        }

        public object EffectedObject
        {
            get { return _effectedObject; }
        }

        /// <summary>
        /// Cleanup for the drag; e.Item is cast to Body, so the dropped item must be the dragged
        /// body.
        /// </summary>
        void _operation_Drop(object sender, DragDropEventArgs e)
        {
            if (_stringGizmo != null)
            {
                OverlayServices.GetHost(_stringGizmo).RemoveGizmo(_stringGizmo);
                _stringGizmo = null;
            }

            if (_normalGizmo != null)
            {
                OverlayServices.GetHost(_normalGizmo).RemoveGizmo(_normalGizmo);
                _normalGizmo = null;
            }

            _operation.Drop -= _operation_Drop;
            _operation = null;

            Body body = (Body)e.Item;
            body.ApplyForce -= body_ApplyForce;
            body.AutoPause = _autoPause;
        }

        /// <summary>
        /// Spring force is stretch × mass × PickForce minus velocity × mass × LinearDamper. For
        /// example, with mass 2, PickForce 100, stretch (0,0.5,0), LinearDamper 10 and velocity
        /// (0,1,0), the force is (0,100,0) − (0,20,0) = (0,80,0). Torque is the lever arm crossed
        /// with that force, minus Omega × mass × TorqueDamper.
        /// </summary>
        void body_ApplyForce(Body body, BodyForceEventArgs e)
        {
            Matrix3D bodyMatrix = body.Transform.Value;
            Vector3D stretch = _operation.CurrentPosition.WorldPosition - _lastBodyAttachedPosition.WorldPosition;
            MassMatrix massMatrix = body.MassMatrix;
            Vector3D bodyForce = stretch * (massMatrix.Mass * PickForce);
            Vector3D bodyDirForce = body.Velocity * (LinearDamper * massMatrix.Mass);
            bodyForce -= bodyDirForce;
            Vector3D bodyAttachPoint = _localAttachment - body.CenterOfMass;
            // Transforming a Vector3D drops translation, so this only turns the local lever arm
            // into world orientation.
            bodyAttachPoint = bodyMatrix.Transform(bodyAttachPoint);
            Vector3D bodyTorque = Vector3D.CrossProduct(bodyAttachPoint, bodyForce);
            Vector3D angularForce = body.Omega * (massMatrix.Mass * TorqueDamper);
            bodyTorque -= angularForce;
            e.AddForce(bodyForce);
            e.AddTorque(bodyTorque);
        }

        PointProvider3D IPickForce3DFeedback.BodyAttachmentPosition
        {
            get { return _lastBodyAttachedPosition; }
        }

        PointProvider3D IPickForce3DFeedback.SourcePosition
        {
            get { return _operation.CurrentPosition; }
        }

        VectorProvider3D IPickForce3DFeedback.NormalVector
        {
            get { return _normalVector; }
        }
    }
}
