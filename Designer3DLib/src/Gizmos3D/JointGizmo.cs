/*
 * Provides the base for joint gizmos. Each gizmo gets a frozen red diffuse and specular material,
 * and its back faces show the same material. It is placed at the transform of the joint's child
 * body whenever layout asks for a transform. Clicks on the gizmo or any of its descendants count
 * as hits and show a hand cursor. Refresh does nothing here, so subclasses can override it for
 * per-frame updates.
 */
using System.Physics.RidgedBody.NewtonDynamics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Designer3DLib.Services;
using WPFLibrary;
using WPFLibrary.Primitives3D;

namespace Designer3DLib.Gizmos3D
{
	public abstract class JointGizmo : CompoundVisual3D, IGizmo3D,
		IInteractive3D, ILayout3DStrategy, IRefreshNotify
	{
		public static readonly DependencyProperty JointProperty =
			DependencyProperty.RegisterAttached("Joint", typeof(Joint), typeof(JointGizmo));

		public Joint Joint
		{
			get { return (Joint)GetValue(JointProperty); }
			set { SetValue(JointProperty, value); }
		}

		/// <summary>
		/// Leaves Joint unset. Joint must be assigned before layout asks for a transform, because
		/// GetDesiredTransform reads Joint.ChildBody.
		/// </summary>
		public JointGizmo()
		{
		}

		protected JointGizmo(Joint joint)
		{
			this.Joint = joint;
			Material = new MaterialGroup();
			((MaterialGroup)Material).Children.Add(new DiffuseMaterial(new SolidColorBrush(Color.FromArgb(255, 255, 0, 0))));
			((MaterialGroup)Material).Children.Add(new SpecularMaterial(new SolidColorBrush(Color.FromArgb(255, 255, 50, 50)), 1));
			// Freezing makes the material group unchangeable, and a frozen value can be shared
			// between the front and back faces.
			Material.Freeze();
			BindingHelper.SetBinding(this, BackMaterialProperty, PrimitiveVisual3D.MaterialProperty);
		}

		#region IInteractive3D Members

		Visual3D IInteractive3D.HitTest(Visual3D visual)
		{
			// Any visual nested inside this gizmo counts as a hit, so every child part responds to
			// the mouse.
			return Viewport3DHelper.IsParent(visual, this);
		}

		Cursor IInteractive3D.Cursor { get { return Cursors.Hand; } }

		#endregion

		#region IRefreshNotify Members

		public virtual void Refresh()
		{
		}

		#endregion

		#region ILayout3DStrategy Members

		Transform3D ILayout3DStrategy.GetDesiredTransform(Visual3D overlayVisual)
		{
			return GetDesiredTransform(overlayVisual);
		}

		protected virtual Transform3D GetDesiredTransform(Visual3D overlayVisual)
		{
			return Joint.ChildBody.Transform;
		}

		#endregion

	}
}
