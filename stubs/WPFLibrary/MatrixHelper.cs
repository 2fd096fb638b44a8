// Stand-in for the WPF helper library (assembly WPFLibrary): matrices between a visual's own space,
// world space (the space of the viewport's children) and viewport space (x, y in device-independent
// pixels of the Viewport3D, z the depth: 0 at the camera's near plane, growing away from it).
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace WPFLibrary
{
    public static class MatrixHelper
    {
        public static readonly Vector3D ZAxis = new Vector3D(0, 0, 1);

        #region Visual, world and viewport spaces

        /// <summary>
        /// The product of the transforms of the visual and of every Visual3D above it. Identity for
        /// anything that is not a Visual3D.
        /// </summary>
        public static Matrix3D GetVisualToWorldTransform(this DependencyObject visual)
        {
            Matrix3D matrix = Matrix3D.Identity;
            for (Visual3D current = visual as Visual3D; current != null; current = VisualTreeHelper.GetParent(current) as Visual3D)
            {
                if (current.Transform != null)
                    matrix.Append(current.Transform.Value);
            }
            return matrix;
        }

        public static Matrix3D GetWorldToVisualTransform(Visual3D visual)
        {
            Matrix3D matrix = visual.GetVisualToWorldTransform();
            matrix.Invert();
            return matrix;
        }

        /// <summary>
        /// From the space of one visual into the space of another, through world space.
        /// </summary>
        public static Matrix3D GetVisualToVisualTransform(DependencyObject from, DependencyObject to)
        {
            Matrix3D toWorld = to.GetVisualToWorldTransform();
            toWorld.Invert();
            Matrix3D matrix = from.GetVisualToWorldTransform();
            matrix.Append(toWorld);
            return matrix;
        }

        /// <summary>
        /// World space to viewport space through the viewport's ProjectionCamera (its Transform,
        /// position, directions and projection) and the viewport's current size.
        /// </summary>
        public static Matrix3D GetWorldToViewportTransform(this Viewport3D viewport)
        {
            ProjectionCamera camera = (ProjectionCamera)viewport.Camera;
            double width = viewport.ActualWidth;
            double height = viewport.ActualHeight;
            double aspectRatio = width / height;
            double near = camera.NearPlaneDistance;

            // Camera space: the camera at the origin, looking down -Z with Y up.
            Matrix3D cameraToWorld = CreateDirectionMatrix(camera.LookDirection, camera.UpDirection);
            cameraToWorld.Translate((Vector3D)camera.Position);
            if (camera.Transform != null)
                cameraToWorld.Append(camera.Transform.Value);
            Matrix3D matrix = cameraToWorld;
            matrix.Invert();

            // Projection to x, y in -1..1 (FieldOfView and Width are horizontal), z the depth.
            PerspectiveCamera perspective = camera as PerspectiveCamera;
            if (perspective != null)
            {
                double scale = 1 / Math.Tan(perspective.FieldOfView * Math.PI / 360);
                matrix.Append(new Matrix3D(scale, 0, 0, 0,
                                           0, scale * aspectRatio, 0, 0,
                                           0, 0, -1, -1,
                                           0, 0, -near, 0));
            }
            else
            {
                double scale = 2 / ((OrthographicCamera)camera).Width;
                matrix.Append(new Matrix3D(scale, 0, 0, 0,
                                           0, scale * aspectRatio, 0, 0,
                                           0, 0, -1, 0,
                                           0, 0, -near, 1));
            }

            // -1..1 to pixels, with Y pointing down.
            matrix.Append(new Matrix3D(width / 2, 0, 0, 0,
                                       0, -height / 2, 0, 0,
                                       0, 0, 1, 0,
                                       width / 2, height / 2, 0, 1));
            return matrix;
        }

        public static Matrix3D GetViewportToWorldTransform(Viewport3D viewport)
        {
            Matrix3D matrix = viewport.GetWorldToViewportTransform();
            matrix.Invert();
            return matrix;
        }

        public static Matrix3D GetVisualToViewportTransform(this Visual3D visual)
        {
            Viewport3D viewport;
            return GetVisualToViewportTransform(visual, out viewport);
        }

        /// <summary>
        /// Visual space to the viewport space of the Viewport3D the visual is in, which is returned
        /// in viewport.
        /// </summary>
        public static Matrix3D GetVisualToViewportTransform(Visual3D visual, out Viewport3D viewport)
        {
            viewport = visual.GetViewport();
            Matrix3D matrix = visual.GetVisualToWorldTransform();
            matrix.Append(viewport.GetWorldToViewportTransform());
            return matrix;
        }

        public static Matrix3D GetViewportToVisualTransform(this Visual3D visual)
        {
            Matrix3D matrix = visual.GetVisualToViewportTransform();
            matrix.Invert();
            return matrix;
        }

        #endregion

        #region Direction matrices

        /// <summary>
        /// The rotation that takes camera space to the given directions: X to the right of look,
        /// Y to up (made square to look) and Z to -look.
        /// </summary>
        public static Matrix3D CreateDirectionMatrix(Vector3D look, Vector3D up)
        {
            Vector3D back = -look;
            back.Normalize();
            Vector3D right = Vector3D.CrossProduct(up, back);
            right.Normalize();
            Matrix3D matrix = Matrix3D.Identity;
            SetRightVector(ref matrix, right);
            SetUpVector(ref matrix, Vector3D.CrossProduct(back, right));
            SetFrontVector(ref matrix, back);
            return matrix;
        }

        /// <summary>
        /// Turns +Z onto direction, then moves the origin to pivot.
        /// </summary>
        public static Matrix3D CreateZDirectionMatrix(Point3D pivot, Vector3D direction)
        {
            Matrix3D matrix = Matrix3D.Identity;
            matrix.Rotate(GetZRotation(direction));
            matrix.Translate((Vector3D)pivot);
            return matrix;
        }

        /// <summary>
        /// The shortest rotation that turns +Z onto direction; a half turn about X for -Z.
        /// </summary>
        internal static Quaternion GetZRotation(Vector3D direction)
        {
            Vector3D axis = Vector3D.CrossProduct(ZAxis, direction);
            if (axis.LengthSquared == 0)
                return direction.Z < 0 ? new Quaternion(new Vector3D(1, 0, 0), 180) : Quaternion.Identity;
            return new Quaternion(axis, Vector3D.AngleBetween(ZAxis, direction));
        }

        #endregion

        #region Scale, offset and axis vectors

        /// <summary>
        /// A scale matrix of the lengths of the matrix's X, Y and Z axis rows.
        /// </summary>
        public static Matrix3D GetScaleMatrix(ref Matrix3D matrix)
        {
            Matrix3D scale = Matrix3D.Identity;
            scale.Scale(new Vector3D(GetRightVector(ref matrix).Length, GetUpVector(ref matrix).Length, GetFrontVector(ref matrix).Length));
            return scale;
        }

        /// <summary>
        /// Scales the X, Y and Z axis rows to unit length.
        /// </summary>
        public static void RemoveMatrixScale(ref Matrix3D matrix)
        {
            Vector3D right = GetRightVector(ref matrix);
            Vector3D up = GetUpVector(ref matrix);
            Vector3D front = GetFrontVector(ref matrix);
            right.Normalize();
            up.Normalize();
            front.Normalize();
            SetRightVector(ref matrix, right);
            SetUpVector(ref matrix, up);
            SetFrontVector(ref matrix, front);
        }

        /// <summary>
        /// Sets the translation to zero and returns what it was.
        /// </summary>
        public static Vector3D RemoveMatrixOffset(ref Matrix3D matrix)
        {
            Vector3D offset = new Vector3D(matrix.OffsetX, matrix.OffsetY, matrix.OffsetZ);
            matrix.OffsetX = matrix.OffsetY = matrix.OffsetZ = 0;
            return offset;
        }

        /// <summary>
        /// Sets the Z axis row, where local +Z goes.
        /// </summary>
        public static void SetFrontVector(ref Matrix3D matrix, Vector3D front)
        {
            matrix.M31 = front.X;
            matrix.M32 = front.Y;
            matrix.M33 = front.Z;
        }

        /// <summary>
        /// Sets the Y axis row, where local +Y goes.
        /// </summary>
        public static void SetUpVector(ref Matrix3D matrix, Vector3D up)
        {
            matrix.M21 = up.X;
            matrix.M22 = up.Y;
            matrix.M23 = up.Z;
        }

        /// <summary>
        /// Sets the X axis row, where local +X goes.
        /// </summary>
        public static void SetRightVector(ref Matrix3D matrix, Vector3D right)
        {
            matrix.M11 = right.X;
            matrix.M12 = right.Y;
            matrix.M13 = right.Z;
        }

        private static Vector3D GetFrontVector(ref Matrix3D matrix)
        {
            return new Vector3D(matrix.M31, matrix.M32, matrix.M33);
        }

        private static Vector3D GetUpVector(ref Matrix3D matrix)
        {
            return new Vector3D(matrix.M21, matrix.M22, matrix.M23);
        }

        private static Vector3D GetRightVector(ref Matrix3D matrix)
        {
            return new Vector3D(matrix.M11, matrix.M12, matrix.M13);
        }

        #endregion
    }
}
