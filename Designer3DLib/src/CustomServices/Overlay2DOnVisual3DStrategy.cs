/*
 * Positions a 2D overlay element centred on the screen position of a 3D visual's local origin. It
 * also keeps two overlay rectangles apart when they overlap. Both methods work on viewport
 * coordinates and hold no state beyond the stored visual.
 */
using System.Windows.Media.Media3D;
using System.Windows;
using Designer3DLib.Services;
using WPFLibrary;
using AttachedServicesLib;

namespace Designer3DLib.CustomServices
{
	//
	//	Layout Strategies
	//
	public	class	Overlay2DOnVisual3DStrategy	: DependencyObject, ILayout2DStrategy, IIntersectionStrategy2D
	{
		#region	public Visual3D Visual - DependencyProperty (One-Way to Source)

		public	Visual3D Visual
		{
			get	{	return	(Visual3D)GetValue(VisualProperty);	}
			set	{	SetValue(VisualProperty, value);			}
		}
		static public readonly	DependencyProperty VisualProperty =
			DependencyProperty.Register(	"Visual",
													typeof(Visual3D),
													typeof(Overlay2DOnVisual3DStrategy),
														null	);
		#endregion

		public	Overlay2DOnVisual3DStrategy(	Visual3D	visual,
													params object[]	services	)
		{
			AttachedServices.AddServices(	this, services	);
			Visual	=	visual;
		}

		#region	ILayoutStrategy Members
		/// <summary>
		/// Example: origin projected to (200, 100) with size 40 by 20 gives (180, 90).
		/// </summary>
		public	Point?	GetDesiredPosition(Size size)
		{
			Matrix3D	transform	=	Visual.GetVisualToViewportTransform();
			Point3D	origin		=	transform.Transform(new Point3D());
			return	new Point(	origin.X - (size.Width / 2),
									origin.Y - (size.Height / 2)	);
		}
		#endregion

		#region	IIntersectionStrategy2D Members
		/// <summary>
		/// Only the rectangle with the larger Top moves, to one unit below the other's Bottom.
		/// Example: A at Top 10, Bottom 30 and B at Top 25 gives B.Y = 31. When the tops are equal,
		/// A moves. Rectangles that do not overlap are left unchanged.
		/// </summary>
		public	void	ResolveIntersecion(ref Rect rectA, ref Rect rectB)
		{
			if (rectA.IntersectsWith(rectB))
			{
				if (rectA.Top < rectB.Top)
					rectB.Y	=	rectA.Bottom + 1;
				else
					rectA.Y	=	rectB.Bottom + 1;
			}
		}
		#endregion
	}
}
