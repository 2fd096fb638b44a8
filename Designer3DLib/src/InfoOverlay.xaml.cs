/*
 * A user control for the designer's info area. It exposes its named XAML parts through properties
 * and holds the Designer3D that created it. It handles Enter in text and vector boxes. It also
 * turns a pick in the name combo box into a SelectItem command aimed at the designer's Gizmos3D
 * overlay.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Media3D;
using Designer3DLib.CustomServices;
using Designer3DLib.Services;

namespace Designer3DLib
{
    public partial class InfoOverlay : UserControl
    {
        public InfoOverlay(Designer3D designer)
        {
            // Designer is assigned before InitializeComponent, so it is already set while the XAML
            // content loads.
            this.Designer = designer;
            this.InitializeComponent();
        }

        public Border InfoBar
        {
            get { return _infoBar; }
        }

        public ComboBox NameControl
        {
            get
            {
                return _name;
            }
        }

        public Panel IconsPanel
        {
            get { return _iconsPanel; }
        }

        public ContentControl InfoPanelHost
        {
            get { return PART_infoPanelHost; }
        }

        public PropertyGrid PropertyGrid
        {
            get
            {
                return _propertyGrid;
            }
        }

        public Designer3D Designer { get; private set; }

        /// <summary>
        /// One handler serves both kinds of box: plain text boxes through the Text property and
        /// vector boxes through the Vector property.
        /// </summary>
        protected void UpdateOnEnter(object sender, KeyEventArgs e)
        {
            TextBoxTools.UpdateOnEnter(this, e, TextBox.TextProperty);
            TextBoxTools.UpdateOnEnter(this, e, Vector3DTextBox.VectorProperty);
        }

        private void _name_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection issues no command.
            if (_name.SelectedItem == null)
                return;
            // The command is routed from the "Gizmos3D" overlay, so handlers found from that
            // element decide the selection.
            IInputElement target = (UIElement)Designer.GetOverlay("Gizmos3D");
            // Each combo item must be a NamedElement, because the cast throws otherwise.
            DependencyObject sceneElement = ((NamedElement)_name.SelectedItem).SceneElement;
            if (SelectionCommands.SelectItem.CanExecute(sceneElement, target))
                SelectionCommands.SelectItem.Execute(sceneElement, target);
        }
    }
}
