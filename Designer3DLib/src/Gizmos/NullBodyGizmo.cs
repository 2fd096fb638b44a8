/*
 * A content control gizmo for a physics body. It uses its own default style and is placed in 2D
 * over the on-screen bounds of the body's visual.
 */
using AttachedServicesLib;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WPFLibrary;

namespace Designer3DLib.Gizmos
{
	public	class	NullBodyGizmo	: ContentControl, IGizmo
	{
		static NullBodyGizmo()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(NullBodyGizmo), new FrameworkPropertyMetadata(typeof(NullBodyGizmo)));
		}

		/// <summary>
		/// Registers a mesh overlay strategy for body.Visual, so layout centres this gizmo on that
		/// visual's projected points.
		/// </summary>
		public	NullBodyGizmo(System.Physics.RidgedBody.NewtonDynamics.Visual3DBodyBase body)
		{
			AttachedServices.AddServices(	this,
													new CustomServices.Overlay2DOnMesh3DStrategy(	body.Visual	)	);		
		}
	}
}
