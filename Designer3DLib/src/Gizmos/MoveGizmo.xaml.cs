/*
 * Code-behind for a Canvas-based gizmo. All of its content comes from its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Designer3DLib.Services;
using System.Windows.Media.Media3D;
using WPFLibrary;

namespace Designer3DLib.Gizmos
{
    /// <summary>
    /// Interaction logic for MoveGizmo.xaml
    /// </summary>
    public partial class MoveGizmo : Canvas
    {
        public MoveGizmo()
        {
            InitializeComponent();
        }
    }
}
