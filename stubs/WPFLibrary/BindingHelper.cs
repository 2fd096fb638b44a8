// Stand-in for the WPF helper library (assembly WPFLibrary): binding shortcuts that set a real
// Binding from a target property to a source property.
using System.Windows;
using System.Windows.Data;

namespace WPFLibrary
{
    public static class BindingHelper
    {
        /// <summary>
        /// Binds target.dp to the same property on source.
        /// </summary>
        public static BindingExpressionBase SetBinding(this DependencyObject target, DependencyProperty dp, DependencyObject source)
        {
            return SetBinding(target, dp, source, dp);
        }

        /// <summary>
        /// Binds target.dp to another property of the target itself.
        /// </summary>
        public static BindingExpressionBase SetBinding(this DependencyObject target, DependencyProperty dp, DependencyProperty sourceDp)
        {
            return SetBinding(target, dp, target, sourceDp);
        }

        public static BindingExpressionBase SetBinding(this DependencyObject target, DependencyProperty dp, DependencyObject source, DependencyProperty sourceDp)
        {
            return BindingOperations.SetBinding(target, dp, new Binding { Source = source, Path = new PropertyPath(sourceDp) });
        }

        public static BindingExpressionBase SetBinding(this DependencyObject target, DependencyProperty dp, DependencyObject source, DependencyProperty sourceDp, BindingMode mode, IValueConverter converter)
        {
            return BindingOperations.SetBinding(target, dp, new Binding { Source = source, Path = new PropertyPath(sourceDp), Mode = mode, Converter = converter });
        }
    }
}
