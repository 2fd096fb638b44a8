using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace Designer3DLib.Gizmos
{
	/// <summary>
	/// Overlay control that shows the item name of a 3D visual.
	/// </summary>
	public class NameOverlayGizmo : ContentControl, IGizmo
	{
		readonly Visual3D _visual;
		static NameOverlayGizmo()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(NameOverlayGizmo), new FrameworkPropertyMetadata(typeof(NameOverlayGizmo)));
		}

		/// <summary>
		/// Creates an overlay showing the name of the visual.
		/// </summary>
		public NameOverlayGizmo(Visual3D visual)
		{
			_visual = visual;
			// The template is applied before the content is set, so the name shows without waiting
			// for layout.
			this.ApplyTemplate();
			// The name is read once; renaming the item later does not update the text.
			Content = new TextBlock() { Text = Designer3D.GetItemName(_visual) };
		}
	}
}
