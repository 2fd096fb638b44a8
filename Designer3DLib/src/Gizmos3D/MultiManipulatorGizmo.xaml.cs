/*
 * Combines three axis arrow gizmos, _x, _y and _z, into one manipulator that can translate, rotate
 * and scale. The Modes flags decide which parts are shown. Each flag shows or hides that part on
 * all three axes together. Modes is reset whenever a selection is attached to this gizmo.
 * Translate is enabled if the drag service on the X arrow supports the selection, and Rotate is
 * enabled if the service on the X rotate part supports it. Each axis's rotate ring takes a copy of
 * another axis's material, so its color differs from its own arrow.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using Designer3DLib.Services;
using WPFLibrary.Primitives3D;
using WPFLibrary;
using System.Windows.Markup;
using AttachedServicesLib;

namespace Designer3DLib.Gizmos3D
{
	/// <summary>
	/// Interaction logic for MultiManipulatorGizmo.xaml
	/// </summary>
	public partial class MultiManipulatorGizmo : IGizmo3D, IInteractive3D, ISelectionAttachment
	{
		public static readonly DependencyProperty ActiveModeProperty =
			DependencyProperty.Register("ActiveMode", typeof(MultiManipulatorMode), typeof(MultiManipulatorGizmo), new PropertyMetadata(MultiManipulatorMode.None));

		public static readonly DependencyProperty ModesProperty =
			DependencyProperty.Register("Modes", typeof(MultiManipulatorModes), typeof(MultiManipulatorGizmo), new PropertyMetadata(MultiManipulatorModes.All, OnModesPropertyChanged));

		//All property key must be declared before the definition of the DependencyProperty for it in order to avoid a .NET bug
		#region XArrowPropertyKey

		/// <summary>
		/// Key for dependency property <see cref="XArrowProperty"/>.
		/// </summary>
		protected static readonly DependencyPropertyKey XArrowPropertyKey =
			DependencyProperty.RegisterReadOnly("XArrow", typeof(MultiManipulatorArrowGizmo), typeof(MultiManipulatorGizmo), new PropertyMetadata());
		/// <summary>
		/// Readonly dependency property defining the resource 3D visual for the X arrow axis.
		/// </summary>
		public static readonly DependencyProperty XArrowProperty = XArrowPropertyKey.DependencyProperty;

		#endregion
		#region YArrowPropertyKey

		/// <summary>
		/// Key for dependency property <see cref="YArrowProperty"/>.
		/// </summary>
		protected static readonly DependencyPropertyKey YArrowPropertyKey =
			DependencyProperty.RegisterReadOnly("YArrow", typeof(MultiManipulatorArrowGizmo), typeof(MultiManipulatorGizmo), new PropertyMetadata());
		/// <summary>
		///  Readonly dependency property defining the resource 3D visual for the Y arrow axis.
		/// </summary>
		public static readonly DependencyProperty YArrowProperty = YArrowPropertyKey.DependencyProperty;

		#endregion
		#region ZArrowPropertyKey

		/// <summary>
		/// Key for dependency property <see cref="ZArrowProperty"/>.
		/// </summary>
		protected static readonly DependencyPropertyKey ZArrowPropertyKey =
			DependencyProperty.RegisterReadOnly("ZArrow", typeof(MultiManipulatorArrowGizmo), typeof(MultiManipulatorGizmo), new PropertyMetadata());
		/// <summary>
		///  Readonly dependency property defining the resource 3D visual for the Z arrow axis.
		/// </summary>
		public static readonly DependencyProperty ZArrowProperty = ZArrowPropertyKey.DependencyProperty;

		#endregion

		public MultiManipulatorMode ActiveMode
		{
			get { return (MultiManipulatorMode)GetValue(ActiveModeProperty); }
			set { SetValue(ActiveModeProperty, value); }
		}

		public MultiManipulatorModes Modes
		{
			get { return (MultiManipulatorModes)GetValue(ModesProperty); }
			set { SetValue(ModesProperty, value); }
		}

		private static void OnModesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			MultiManipulatorGizmo gizmo = (MultiManipulatorGizmo)d;
			MultiManipulatorModes modes = (MultiManipulatorModes)e.NewValue;

			bool visible;
			// A mode is on when any of its bits is set in modes. For example, Translate|Rotate
			// shows the arrows and rings but hides the scale parts on all three axes.
			gizmo._z.ArrowVisual.IsVisible = visible = (modes & MultiManipulatorModes.Translate) > 0;
			gizmo._y.ArrowVisual.IsVisible = visible;
			gizmo._x.ArrowVisual.IsVisible = visible;

			gizmo._z.ScaleVisual.IsVisible = visible = (modes & MultiManipulatorModes.Scale) > 0;
			gizmo._y.ScaleVisual.IsVisible = visible;
			gizmo._x.ScaleVisual.IsVisible = visible;

			gizmo._z.RotateVisual.IsVisible = visible = (modes & MultiManipulatorModes.Rotate) > 0;
			gizmo._y.RotateVisual.IsVisible = visible;
			gizmo._x.RotateVisual.IsVisible = visible;
		}

		public MultiManipulatorArrowGizmo XArrow
		{
			get { return (MultiManipulatorArrowGizmo)GetValue(XArrowProperty); }
		}

		public MultiManipulatorArrowGizmo YArrow
		{
			get { return (MultiManipulatorArrowGizmo)GetValue(YArrowProperty); }
		}

		public MultiManipulatorArrowGizmo ZArrow
		{
			get { return (MultiManipulatorArrowGizmo)GetValue(ZArrowProperty); }
		}

		public MultiManipulatorGizmo()
		{
			InitializeComponent();
			// Unshared material lets each rotate ring get its own material below instead of the
			// one shared from its arrow.
			CompoundVisual3D.SetMaterialShared(_x.RotateVisual, false);
			CompoundVisual3D.SetMaterialShared(_y.RotateVisual, false);
			CompoundVisual3D.SetMaterialShared(_z.RotateVisual, false);
			// The rings take colors in a cycle: X's ring uses Z's material, Y's ring uses X's, and
			// Z's ring uses Y's. Each copy is renewed whenever the source material changes,
			// because a cloned value does not follow later edits.
			_x.RotateVisual.Material = _z.Material.CloneCurrentValue();
			_z.Material.Changed += delegate { _x.RotateVisual.Material = _z.Material.CloneCurrentValue(); };
			_y.RotateVisual.Material = _x.Material.CloneCurrentValue();
			_x.Material.Changed += delegate { _y.RotateVisual.Material = _x.Material.CloneCurrentValue(); };
			_z.RotateVisual.Material = _y.Material.CloneCurrentValue();
			_y.Material.Changed += delegate { _z.RotateVisual.Material = _y.Material.CloneCurrentValue(); };
			// The arrows are published through the read-only keys, so outside code can read
			// XArrow, YArrow and ZArrow but cannot replace them.
			SetValue(XArrowPropertyKey, _x);
			SetValue(YArrowPropertyKey, _y);
			SetValue(ZArrowPropertyKey, _z);
		}

		#region IInteractive3D Members

		Visual3D IInteractive3D.HitTest(Visual3D visual)
		{
			// When Translate is on, hits on the arrow bodies count as well. Otherwise only the
			// scale and rotate parts of each axis are hit-testable.
			if ((Modes & MultiManipulatorModes.Translate) > 0)
				return Viewport3DHelper.IsParent(visual, _x._scale, _x._rotate, _x, _y._scale, _y._rotate, _y, _z._scale, _z._rotate, _z);
			else
				return Viewport3DHelper.IsParent(visual, _x._scale, _x._rotate, _y._scale, _y._rotate, _z._scale, _z._rotate);
		}

		Cursor IInteractive3D.Cursor { get { return CursorResources.Manipulator; } }

		#endregion

		#region ISelectionAttachment Members

		void ISelectionAttachment.AttachSelection(DependencyObject onto, object selection, bool selected)
		{
			// Deselection and selections attached to other objects leave Modes unchanged.
			if (!selected)
				return;
			if (onto != this)
				return;
			// The new mode starts from None, so Scale is never set here and the scale parts are
			// hidden after every selection this method handles.
			MultiManipulatorModes modes = MultiManipulatorModes.None;
			// Only the X axis parts are checked, and the result applies to all three axes.
			IEffectorDragOperation3D op = AttachedServices.GetService<IEffectorDragOperation3D>(_x);
			if (op != null && op.IsSupported(selection as DependencyObject))
				modes |= MultiManipulatorModes.Translate;
			op = AttachedServices.GetService<IEffectorDragOperation3D>(_x._rotate);
			if (op != null && op.IsSupported(selection as DependencyObject))
				modes |= MultiManipulatorModes.Rotate;
			Modes = modes;
		}

		#endregion

	}
}
