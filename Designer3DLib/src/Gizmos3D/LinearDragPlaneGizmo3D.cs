/*
 * 3D drag-plane gizmo that draws twelve unit segments along local Y from −6 to 6, turned so that Y
 * follows the normalized direction. Refresh billboards it: front faces the camera, up is the
 * direction and right is their cross product, with the original scale kept.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Designer3DLib.Services;
using WPFLibrary;

namespace Designer3DLib.Gizmos3D
{
    public class LinearDragPlaneGizmo3D : DragPlaneGizmo3DBase, IRefreshNotify
    {
        const int _size = 6;
        readonly Vector3D _direction;

        public LinearDragPlaneGizmo3D(Vector3D direction)
        {
            _direction = direction;
            _direction.Normalize();
            // i runs from −6 to 5, so the segments join into one line from (0,−6,0) to (0,6,0).
            for (int i = -_size; i < _size; i++)
                Line.AddLine(new Point3D(0, i, 0), new Point3D(0, i + 1, 0));
        }

        public void Refresh()
        {
            Matrix3D matrix = Transform.Value;
            // The scale is set aside and appended again after the axes are replaced, so Refresh
            // changes orientation but not size.
            Matrix3D matrixScale = MatrixHelper.GetScaleMatrix(ref matrix);
            var viewport = this.GetViewport();
            Matrix3D visualToWorld = VisualTreeHelper.GetParent(this).GetVisualToWorldTransform();
            Matrix3D worldToVisual = visualToWorld;
            worldToVisual.Invert();
            var visualOffset = visualToWorld.GetOffset();
            // The camera must be a ProjectionCamera. Its position relative to the parent's world
            // origin is rotated into parent space (a vector transform, without translation) to
            // give the front axis.
            Vector3D toCamera = ((ProjectionCamera)viewport.Camera).Position - visualOffset ;
            toCamera = worldToVisual.Transform(toCamera);
            toCamera.Normalize();
            var up = _direction;
            var right = Vector3D.CrossProduct(up, toCamera);
            right.Normalize();
            MatrixHelper.SetFrontVector(ref matrix, toCamera);
            MatrixHelper.SetUpVector(ref matrix, up);
            MatrixHelper.SetRightVector(ref matrix, right);
            matrix.Append(matrixScale);
            // Transform is only replaced when the matrix actually changed.
            if (matrix != Transform.Value)
                Transform = new MatrixTransform3D(matrix);
        }
    }
}
