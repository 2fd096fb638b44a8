/*
 * Centres a 2D overlay element over the screen-space bounding box of a 3D visual's points. The
 * constructor attaches the given services to the strategy and stores the visual.
 * GetDesiredPosition transforms each point into viewport coordinates and tracks the smallest and
 * largest X and Y. It then returns the top-left corner that centres an element of the requested
 * size on that box.
 */
using WPFLibrary;
using System.Windows.Media.Media3D;
using System.Windows;
using System.Physics.RidgedBody.NewtonDynamics;
using Designer3DLib.Services;
using AttachedServicesLib;

namespace Designer3DLib.CustomServices
{
	//
	//	Layout Strategies
	//
	public	class	Overlay2DOnMesh3DStrategy	: DependencyObject, ILayout2DStrategy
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
													typeof(Overlay2DOnMesh3DStrategy),
														null	);
		#endregion

		/// <summary>
		/// Services are attached before Visual is set, so they are already present when the
		/// property changes.
		/// </summary>
		public	Overlay2DOnMesh3DStrategy(	Visual3D	visual,
													params object[]	services	)
		{
			AttachedServices.AddServices(	this, services	);
			Visual	=	visual;
		}
		#region	ILayoutStrategy Members
		public	Point?	GetDesiredPosition(Size size)
		{
			// One matrix maps the visual's local points straight to viewport pixels, so each point
			// needs a single transform.
			Matrix3D	transform	=	Visual.GetVisualToViewportTransform();
			double	minx			=	double.MaxValue,
						miny			=	double.MaxValue,
						maxx			=	0,
						maxy			=	0;
			foreach(Point3D point in Visual.GetVisualPoints(true))
			{
				// Only X and Y of the projected point are used; the depth in Z does not affect the
				// box.
				Point3D	tPoint	=	transform.Transform(point);
				if		(tPoint.X	<	minx)			minx	=	tPoint.X;
				if		(tPoint.X	>	maxx)			maxx	=	tPoint.X;
				if		(tPoint.Y	<	miny)			miny	=	tPoint.Y;
				if		(tPoint.Y	>	maxy)			maxy	=	tPoint.Y;
			}
			// Centres the element on the box; with no points the result stays at the sentinel
			// values. Example: X from 100 to 300 with width 50 gives 175.
			return	new Point(	minx + ((maxx - minx - size.Width) / 2),
									miny + ((maxy - miny - size.Height) / 2)	);
		}
		#endregion

	}
}
