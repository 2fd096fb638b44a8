/*
 * A drag-plane gizmo for rotation. It keeps the rotation axis and draws a 32-segment circle of the
 * given radius around the origin into the base Line. The axis is stored only; placing the circle
 * is left to the caller's Transform.
 */
using System;
using System.Windows.Media.Media3D;
using WPFLibrary;
using WPFLibrary.Primitives3D;

namespace Designer3DLib.Gizmos3D
{

    public class RotationPlaneGizmo3D : DragPlaneGizmo3DBase
    {



        private readonly Vector3D _rotateAxis;

        public RotationPlaneGizmo3D(Vector3D rotateAxis, Double lineRadius)
        {
            _rotateAxis = rotateAxis;

            ScreenSpaceLines3DHelper.AddCirle(Line, new Point3D(), lineRadius, 32);
        }

        public Vector3D Axis { get { return _rotateAxis; } }
    }
}
