/*
 * Turns an X/Y drag into a rotation about the drag surface's Z axis and applies it to the dragged
 * object. Init must run first: it stores the object and looks up a world-space proxy for it by
 * this effector's inherited key. The lookup tries a Transform3D proxy first and falls back to a
 * Vector3D proxy. OperationUpdate measures the angle swept between the previous and current drag
 * positions. It then either appends a rotation to the transform or rotates the vector.
 */
using System;
using System.Linq;
using Designer3DLib.Services;
using WPFLibrary;
using AttachedServicesLib;
using System.Windows.Media.Media3D;
using Designer3DLib.Resources;
using System.Windows.Controls;
using System.Windows;

namespace Designer3DLib.CustomServices
{
	//
	//	Effectors for property 3D transforms
	//
	//
	//	Allows a X/Y mouse drag operation to rotate some object about its Z axis
	//
	public class RotationDragOperation3DPropertyEffector : DependencyObject, IDragOperation3DEffector
	{
		#region IDragOperation3DEffector Members

		/// <summary>
		/// Both fields are null until Init runs, and OperationUpdate reads them.
		/// </summary>
		private object _effectedObject, _effector;

		/// <summary>
		/// Returns null when the object has neither proxy type under the key, which makes
		/// IsSupported false and Init fail.
		/// </summary>
		private object GetEffector(object objectToEffect)
		{
			object kind	=	AttachedServices.GetKeyInherited(this);
			//
			//	??? Order is important, we want to rotate the locator..
			//
			object effector	=	AttachedServices.GetServiceByKey<IWorldSpacePropertyProxy<Transform3D>>(kind, objectToEffect);
			if (effector == null)
			{
				kind			=	AttachedServices.GetKeyInherited(this);
				effector		=	AttachedServices.GetServiceByKey<IWorldSpacePropertyProxy<Vector3D>>(kind, objectToEffect);
			}
			return effector;
		}

		public bool IsSupported(object objectToEffect)
		{
			return GetEffector(objectToEffect) != null;
		}

		public	bool Init(object effectedObject, IDragOperation3D operation)
		{
			_effectedObject	=	effectedObject;
			_effector			=	GetEffector(effectedObject);
			return _effector != null;
		}

		/// <summary>
		/// If Init found no proxy, _effector is null, both casts fail and the method throws.
		/// </summary>
		public	void OperationUpdate(IDragOperation3D operation)
		{
			Viewport3D			viewport			=	((Visual3D)operation.DragSurface).GetViewport();
			//
			//	??? Construct a vector perpendiculat to the Z axis
			//
			Matrix3D				worldMatrix		=	((Visual3D)operation.DragSurface).GetVisualToWorldTransform();
			Point3D				prev				=	operation.PreviousPosition.GetLocalPosition((Visual3D)operation.DragSurface);
			Point3D				curr				=	operation.CurrentPosition.GetLocalPosition((Visual3D)operation.DragSurface);
			// Atan2 gives each point's angle about the surface's local origin in the XY plane.
			// Example: prev (1, 0) is 0 degrees and curr (0, 1) is 90, so the object rotates 90
			// degrees. Across the ±180 wrap, 179 to -179 gives -358, which turns the same way as
			// +2.
			double				prevAngle		=	Math3D.RadiansToDegrees(System.Math.Atan2(prev.Y, prev.X));
			double				currAngle		=	Math3D.RadiansToDegrees(System.Math.Atan2(curr.Y, curr.X));
			// Transforming a Vector3D ignores the matrix translation, so this is the surface's
			// local Z direction in world space.
			Vector3D				axis				=	worldMatrix.Transform(new Vector3D(0, 0, 1));
						
			Quaternion			rotation			=	new Quaternion(axis, currAngle - prevAngle);

			IWorldSpacePropertyProxy<Transform3D>	effector	=	_effector as IWorldSpacePropertyProxy<Transform3D>;
			if (effector != null)
			{
				Transform3D	local		=	effector.GetValue(viewport);
				//
				//	??? Rotate the item about its offset
				//
				local	=	local.Append(new RotateTransform3D(new QuaternionRotation3D(rotation), local.Value.GetOffset()));
				effector.SetValue(viewport, local);
			}
			else
			{
				IWorldSpacePropertyProxy<Vector3D>	cameraPositionEffector	=	_effector as IWorldSpacePropertyProxy<Vector3D>;
				if (cameraPositionEffector != null)
				{
					Vector3D	position					=	cameraPositionEffector.GetValue(viewport);
					// The vector is rotated by the same quaternion with no centre point, so a
					// position turns about the world origin.
					position	=	Math3D.Transform(rotation,	position);
					cameraPositionEffector.SetValue(viewport, position);
				}
				else
					throw new AttachedServiceRequirementException(	string.Format(	Exceptions.NoAttachedServiceFound, 
																																"IWorldSpacePropertyProxy<Transform3D | Vector3D>",
																																_effectedObject
																																)
																							);
			}
		}

		public	object	Effector
		{	get {	return _effector;	}	}

		public	object	EffectedObject
		{	get {	return _effectedObject;	}	}

		#endregion

	}

}
