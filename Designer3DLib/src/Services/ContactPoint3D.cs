/*
 * Describes a point of contact in a 3D scene. The point is either local to a visual or in world
 * space with no visual. GetWorldPoint maps a local point to world space only when a visual is
 * stored. GeometryContactPoint3D adds a surface normal, and optionally the model and mesh from a
 * ray hit. It can give the normal in visual or world space.
 */
using System;
using WPFLibrary;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using System.Windows;

namespace Designer3DLib.Services
{
	public	class	ContactPoint3D
	{
		#region Constructors

		public	ContactPoint3D(	Visual3D visual, Point3D	point	)
		{
			Viewport	=	visual.GetViewport();
			Visual	=	visual;
			Point		=	point;
		}

		/// <summary>
		/// Visual stays null here, so Point is treated as already in world space.
		/// </summary>
		public	ContactPoint3D(	Viewport3D viewport, Point3D	worldPoint	)
		{
			Viewport	=	viewport;
			Point			=	worldPoint;
		}

		#endregion

		#region IContactPoint3D Members

		public	Point3D	GetWorldPoint()
		{
			return	Visual != null
								?	Visual.GetVisualToWorldTransform().Transform(Point)
								:	Point;
		}
		#endregion

		#region Properties

		public	Viewport3D Viewport
		{
			get;
			private set;
		}

		public	Visual3D Visual
		{
			get;
			private set;
		}

		public	Point3D Point
		{
			get;
			private set;
		}
		#endregion

	}
	public	class	GeometryContactPoint3D	: ContactPoint3D
	{
		#region Constructors

		/// <summary>
		/// Normal is stored as given, in the visual's local space.
		/// </summary>
		public	GeometryContactPoint3D(	Visual3D visual, Point3D	point, Vector3D	normal	)
												:	base(visual, point)
		{
			Normal	=	normal;
		}

		/// <summary>
		/// The normal is derived from the hit triangle's vertices in the order 2, 1, 3. That order
		/// fixes which side the normal faces.
		/// </summary>
		public	GeometryContactPoint3D(	RayMeshGeometry3DHitTestResult rayHitTest	)
												:	base(rayHitTest.VisualHit, rayHitTest.PointHit)
		{
			ModelHit		=	rayHitTest.ModelHit;
			MeshHit		=	rayHitTest.MeshHit;
			//	??? Convert to normal based on vertex positions
			Normal		=	Math3D.Normal(new Vector3D[]{	(Vector3D)rayHitTest.MeshHit.Positions[rayHitTest.VertexIndex2],
																		(Vector3D)rayHitTest.MeshHit.Positions[rayHitTest.VertexIndex1],
																		(Vector3D)rayHitTest.MeshHit.Positions[rayHitTest.VertexIndex3]		}
													);
		}
		#endregion

		#region IContactPoint3D Members

		/// <summary>
		/// The model's transform is applied when present; transforming a vector ignores
		/// translation.
		/// </summary>
		public	Vector3D GetVisualNormal()
		{
			return	ModelHit != null && ModelHit.Transform != null
								?	ModelHit.Transform.Value.Transform(Normal)
								:	Normal;
		}

		/// <summary>
		/// Visual is always set by both constructors here, since each passes the hit or given
		/// visual to the base.
		/// </summary>
		public	Vector3D GetWorldNormal()
		{
			return	Visual.GetVisualToWorldTransform().Transform(Normal);
		}
		#endregion

		#region Properties

		public	Vector3D Normal
		{
			get;
			private set;
		}

		public	Model3D ModelHit
		{
			get;
			private set;
		}

		public	MeshGeometry3D MeshHit
		{
			get;
			private set;
		}
		#endregion

	}
}
