/*
 * Exposes the arrow, rotate and scale parts defined in its XAML so callers can reach each handle
 * separately.
 */
using WPFLibrary.Primitives3D;

namespace Designer3DLib.Gizmos3D
{
	public partial class MultiManipulatorArrowGizmo
	{
	    public MultiManipulatorArrowGizmo()
		{
			InitializeComponent();
		}

	    public CompoundVisual3D ArrowVisual
		{
			get { return _arrow; }
		}
		public CompoundVisual3D RotateVisual
		{
			get { return _rotate; }
		}
		public CompoundVisual3D ScaleVisual
		{
			get { return _scale; }
		}
	}
}
