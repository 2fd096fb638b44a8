/*
 * A control that carries one Visual3D, set as its XAML content through ContentProperty. Visual is
 * a plain auto-property with no change notification.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Timers;

namespace Designer3DLib
{
    [ContentProperty("Visual")]
    public class UIVisual3DContainer : Control
    {
        public Visual3D Visual { get; set; }
    }
}
