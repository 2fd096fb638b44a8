/*
 * Code-behind for the property grid markup. It commits typed edits to their bindings when a key is
 * pressed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Designer3DLib
{
	/// <summary>
	/// Interaction logic for PropertyGrid.xaml
	/// </summary>
	public partial class PropertyGrid : UserControl
	{
		public PropertyGrid()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Applies the same key handling to plain text boxes and to Vector3D text boxes, so both
		/// commit on Enter.
		/// </summary>
		protected void UpdateOnEnter(object sender, KeyEventArgs e)
		{
			TextBoxTools.UpdateOnEnter(this, e, TextBox.TextProperty);
			TextBoxTools.UpdateOnEnter(this, e, Vector3DTextBox.VectorProperty);
		}
	}
}
