// Stand-in for the WPF helper library (assembly WPFLibrary): a 3D visual made of child visuals that
// share its material.
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace WPFLibrary.Primitives3D
{
    /// <summary>
    /// Draws nothing itself; its child primitives take its Material and BackMaterial unless
    /// MaterialShared is set to false on them. IsVisible false takes the children out until it is
    /// set back to true.
    /// </summary>
    public class CompoundVisual3D : PrimitiveVisual3D
    {
        public static readonly DependencyProperty MaterialSharedProperty =
            DependencyProperty.RegisterAttached("MaterialShared", typeof(bool), typeof(CompoundVisual3D), new PropertyMetadata(true, OnMaterialSharedChanged));

        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.Register("IsVisible", typeof(bool), typeof(CompoundVisual3D), new PropertyMetadata(true, OnIsVisibleChanged));

        private Visual3D[] _hiddenChildren;

        public CompoundVisual3D()
        {
            // Each compound starts with a material of its own, not frozen, so it can be changed
            // and watched.
            Material = BackMaterial = new DiffuseMaterial(new SolidColorBrush(Colors.Gray));
        }

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        public static bool GetMaterialShared(DependencyObject element)
        {
            return (bool)element.GetValue(MaterialSharedProperty);
        }

        public static void SetMaterialShared(DependencyObject element, bool value)
        {
            element.SetValue(MaterialSharedProperty, value);
        }

        private static void OnMaterialSharedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PrimitiveVisual3D primitive = d as PrimitiveVisual3D;
            if (primitive != null)
                primitive.ShareMaterial(null);
        }

        private static void OnIsVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CompoundVisual3D compound = (CompoundVisual3D)d;
            if ((bool)e.NewValue)
            {
                foreach (Visual3D child in compound._hiddenChildren)
                    compound.Children.Add(child);
                compound._hiddenChildren = null;
            }
            else
            {
                compound._hiddenChildren = compound.Children.ToArray();
                compound.Children.Clear();
            }
        }
    }
}
