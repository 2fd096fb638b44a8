/*
 * Holds a position of type T in one of three forms: a world position, a world position with a
 * fixed viewport point, or a local position in a visual. The getters convert on demand into local,
 * viewport or world space. Subclasses supply how a matrix applies to T through Transform and
 * TransformPoint3D.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using WPFLibrary;

namespace Designer3DLib.Services
{
	public abstract class PositionProvider3D<T> : DependencyObject
	{
		private readonly T _localPosition;
		private readonly Visual3D _visual;
		private Viewport3D _viewport;
		private readonly Point3D? _viewportPoint;
		private readonly T _worldPosition;

		protected abstract T Transform(Matrix3D matrix, T position);
		protected abstract Point3D TransformPoint3D(Matrix3D matrix, T position);

		protected PositionProvider3D(Viewport3D viewport, Point3D viewportPoint, T worldPosition)
		{
			Viewport = viewport;
			_worldPosition = worldPosition;
			_viewportPoint = viewportPoint;
		}

		protected PositionProvider3D(Viewport3D viewport, T worldPosition)
		{
			Viewport = viewport;
			_worldPosition = worldPosition;
		}

		/// <summary>
		/// The viewport is read from the visual once, at construction.
		/// </summary>
		protected PositionProvider3D(Visual3D visual, T localPosition)
		{
			_visual = visual;
			_localPosition = localPosition;
			Viewport = visual.GetViewport();
		}

		/// <summary>
		/// For the same visual, the stored value is returned unchanged. For another visual, a
		/// local-based provider converts visual to visual, and a world-based one converts world to
		/// the target's local space.
		/// </summary>
		public T GetLocalPosition(Visual3D visual)
		{
			if (visual == _visual)
				return _localPosition;

			if (_visual != null)
				return Transform(MatrixHelper.GetVisualToVisualTransform(_visual, visual), _localPosition);

			return Transform(WPFLibrary.MatrixHelper.GetWorldToVisualTransform(visual), _worldPosition);
		}

		public Viewport3D Viewport
		{
			get { return _viewport; }
			private set { _viewport = value; }
		}

		public Point3D ViewportPoint
		{
			get
			{
				// A viewport point given at construction is returned as is and is never
				// recomputed.
				if (_viewportPoint.HasValue)
					return _viewportPoint.Value;
				if (_visual != null)
					return TransformPoint3D(MatrixHelper.GetVisualToViewportTransform(_visual), _localPosition);
				
				return TransformPoint3D(MatrixHelper.GetWorldToViewportTransform(Viewport), _worldPosition);
			}
		}

		public T WorldPosition
		{
			get
			{
				// A local-based provider recomputes the world position on each read from the
				// visual's current transform; a world-based one returns the stored value.
				if (_visual != null)
					return Transform(MatrixHelper.GetVisualToWorldTransform(_visual), _localPosition);
				return _worldPosition;
			}
		}
	}
}
