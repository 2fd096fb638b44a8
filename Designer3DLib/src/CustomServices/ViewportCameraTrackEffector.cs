/*
 * Two drag-driven behaviours for a 3D designer. ViewportCameraTrackEffector orbits the projection
 * camera around a pivot by the mouse delta, keeping the camera's distance to that pivot.
 * LinearDragOperation3DPropertyEffector moves an object's world-space Point3D by the drag
 * surface's movement. Init must run before OperationUpdate, because the update reads the object
 * that Init stored.
 */
using System;
using Designer3DLib.Services;
using AttachedServicesLib;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows;
using WPFLibrary;

namespace Designer3DLib.CustomServices
{
    public class ViewportCameraTrackEffector : ViewportAttachedCameraEffector
    {
        protected override void OnUpdateCamera(Viewport3D viewport, ProjectionCamera camera, System.Windows.Vector mouseDelta)
        {
            // The rotation is scaled so a drag across the full viewport turns 300 degrees, since
            // the Quaternion constructor takes degrees. For example, a 600-pixel-wide viewport
            // gives 0.5 degrees per pixel.
            Point deltaToRotation = new Point(300.0 / viewport.ActualWidth, 300.0 / viewport.ActualHeight);
            // The default pivot lies 7 LookDirection lengths ahead of the camera, so its distance
            // scales with the length of LookDirection.
            Point3D trackPoint = (camera.Position + (camera.LookDirection * 7.0));
            Vector3D endLookDirection = camera.LookDirection;

            Point3D start = trackPoint;
            Vector3D startLookDirection = endLookDirection;

            IOverlayHost host = (IOverlayHost)OverlayServices.GetDesigner(this).GetOverlay("Manipulators3D");

            if (host != null)
            {
                foreach (IGizmo gizmo in host)
                {
                    // A gizmo with a selected item moves the pivot to that item's world origin.
                    // Later gizmos overwrite earlier ones, so the last gizmo with a selection
                    // wins.
                    Visual3D gizmoVisual = (Visual3D)SelectionServices.GetSelectedItem(gizmo);
                    if (gizmoVisual != null)
                    {
                        Matrix3D visualToSceneMatrix = gizmoVisual.GetVisualToWorldTransform();
                        start = visualToSceneMatrix.Transform(new Point3D());
                        // The orbit direction is re-aimed at the pivot, so after the orbit the
                        // pivot sits in the centre of the view.
                        startLookDirection = start - camera.Position;
                        startLookDirection.Normalize();
                    }
                }
            }

            // This radius is kept unchanged, so the camera stays on a sphere around the pivot.
            double trackPointDistance = (camera.Position - start).Length;
            Vector3D axisX = Vector3D.CrossProduct(startLookDirection, camera.UpDirection);
            axisX.Normalize();

            // Horizontal drag turns around the world Y axis, not the camera's up vector. Vertical
            // drag tilts around the camera's right axis.
            Quaternion quatrotationY = new Quaternion(new Vector3D(0, 1, 0), -mouseDelta.X * deltaToRotation.X);
            Quaternion quatrotationX = new Quaternion(axisX, -mouseDelta.Y * deltaToRotation.Y);

            // Both turns are merged into one quaternion. Applying that one rotation to both the
            // look direction and the up vector keeps them turning together.
            quatrotationY *= quatrotationX;

            startLookDirection = Math3D.Transform(quatrotationY, startLookDirection);
            // The camera is placed back from the pivot along the rotated direction, at the
            // original radius.
            Point3D newPosition = start - (startLookDirection * trackPointDistance);

            endLookDirection = start - newPosition;
            endLookDirection.Normalize();

            // Camera properties are written only when the look direction or position actually
            // changed, so a zero-size drag leaves the camera untouched.
            if (!endLookDirection.AlmostEquals(camera.LookDirection) || !newPosition.AlmostEquals(camera.Position))
            {
                camera.LookDirection = endLookDirection;
                camera.UpDirection = Math3D.Transform(quatrotationY, camera.UpDirection);
                camera.Position = newPosition;
            }
        }
    }

    public class LinearDragOperation3DPropertyEffector : DependencyObject, IDragOperation3DEffector
    {
        object _effectedObject;
        object _effector;

        /// <summary>
        /// Stores the target and resolves its world-space Point3D proxy. It returns false when the
        /// target has no such proxy.
        /// </summary>
        public bool Init(object effectedObject, IDragOperation3D operation)
        {
            _effectedObject = effectedObject;
            _effector = GetEffector(effectedObject);
            return _effector != null;
        }

        public bool IsSupported(object objectToEffect)
        {
            return GetEffector(objectToEffect) != null;
        }

        public void OperationUpdate(IDragOperation3D operation)
        {
            Viewport3D viewport = ((System.Windows.Media.Media3D.Visual3D)operation.DragSurface).GetViewport();

            // Only the movement since the previous update is applied, so repeated updates add up
            // to the total drag.
            var delta = operation.CurrentPosition.WorldPosition - operation.PreviousPosition.WorldPosition;

            // The proxy is looked up again on each update, under the key inherited from this
            // effector.
            var proxy = AttachedServices.GetServiceByKey<IWorldSpacePropertyProxy<Point3D>>(true, AttachedServices.GetKeyInherited(this), _effectedObject);

            if (proxy != null)
            {
                // This is a read-add-write step. For example, a position of (1,0,0) with a delta
                // of (0,2,0) becomes (1,2,0).
                var worldPosition = proxy.GetValue(viewport);
                worldPosition += delta;

                proxy.SetValue(viewport, worldPosition);
            }
        }

        public object Effector
        {
            get { return _effector;  }
        }

        public object EffectedObject
        {
            get { return _effectedObject; }
        }

        /// <summary>
        /// Supplies both the Init result and the IsSupported check.
        /// </summary>
        private object GetEffector(object objectToEffect)
        {
            return AttachedServices.GetServiceByKey<IWorldSpacePropertyProxy<Point3D>>(AttachedServices.GetKeyInherited(this), objectToEffect);
        }
    }
}
