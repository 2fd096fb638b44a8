/*
 * MultiManipulatorMode names one active axis operation, while the flags enum MultiManipulatorModes
 * lets translate, rotate and scale be combined.
 */
using System;

namespace Designer3DLib.Gizmos3D
{
	public enum MultiManipulatorMode
	{
		None,
		TranslateX,
		TranslateY,
		TranslateZ,
		RotateX,
		RotateY,
		RotateZ,
	}

	[System.Flags]
	public enum MultiManipulatorModes
	{
		None = 0x0,

		Translate = 0x1,
		Rotate = 0x2,
		Scale = 0x4,

		All = Translate | Rotate | Scale,
	}
}
