/*
 * A 3D locator gizmo that reacts to hits on its own visual subtree and supplies a 2D manipulator.
 * The markup builds the visual content in InitializeComponent.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Markup;
using WPFLibrary.Primitives3D;
using Designer3DLib.Services;
using WPFLibrary;
using AttachedServicesLib;
using System.Windows.Controls.Primitives;

namespace Designer3DLib.Gizmos3D
{
	public partial class LocatorGizmo : CompoundVisual3D, IGizmo3D, IInteractive3D, IProviderService<IGizmo>
	{
		public LocatorGizmo()
		{
			InitializeComponent();
		}

		#region IInteractive3D Members

		/// <summary>
		/// Hit testing is delegated to Viewport3DHelper.IsParent with the hit visual and this
		/// gizmo, and its result is returned unchanged.
		/// </summary>
		Visual3D IInteractive3D.HitTest(Visual3D visual)
		{
			return Viewport3DHelper.IsParent(visual, this);
		}

		System.Windows.Input.Cursor IInteractive3D.Cursor
		{
			// Null means this gizmo asks for no cursor of its own.
			get {return null;}
		}

	#endregion

		#region IProviderService<IGizmo> Members

		/// <summary>
		/// A new control is built on each call, so callers do not share one instance.
		/// </summary>
		IGizmo IProviderService<IGizmo>.GetService(object objectRequestingService)
		{
			//
			//	Return a New Manipulator
			//
			return new Gizmos.MultiManipulatorControl();
		}

		#endregion
	}
}
