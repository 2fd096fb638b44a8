/*
 * Declares marker interfaces for 2D and 3D gizmos, a flags enum of gizmo categories, and the
 * delegate signature for the designer's item-changed event.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using Designer3DLib.Services;

namespace Designer3DLib
{
	public interface IGizmo
	{
	}

	public interface IGizmo3D : IGizmo
	{
	}

	public interface IInfoPanel
	{
		object Object { get; }
	}

	[System.Flags]
	public enum DesignerGizmos
	{
		None = 0x0,
		Names = 0x1,
		Locators = 0x2,
		Bodies = 0x4,
		Joints = 0x8,
		CollisionGeometry = 0x10,

		/// <summary>
		/// All is 0x1F, the union of every category flag.
		/// </summary>
		All = Names | Locators | Bodies | Joints | CollisionGeometry
	}

	public interface IHoldAndModifyTransformGizmo3D
	{
		bool HoldRotation { get; }
	}

	public delegate void DesignerItemChangedEventHandler(Designer3D sender, DesignerItemChangedEventArgs e);
}
