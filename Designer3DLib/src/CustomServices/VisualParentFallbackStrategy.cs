using System.Collections;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using AttachedServicesLib;

namespace Designer3DLib.CustomServices
{
    public class VisualParentFallbackStrategy : DependencyObject, IServiceLookupFallbackStratergy
    {
        public static readonly DependencyProperty KeyProperty = DependencyProperty.Register("Key", typeof(object), typeof(VisualParentFallbackStrategy));

        public object Key
        {
            get { return GetValue(KeyProperty); }
            set { SetValue(KeyProperty, value); }
        }

        /// <summary>
        /// Yields at most one object, the direct visual parent; it yields nothing for an object
        /// that is not a 2D or 3D visual, or for a root.
        /// </summary>
        public IEnumerable GetObjects(object obj)
        {
            DependencyObject dependencyObject = obj as DependencyObject;
            if (!(dependencyObject is Visual) && !(dependencyObject is Visual3D)) yield break;
            DependencyObject parent = VisualTreeHelper.GetParent(dependencyObject);
            if (parent == null) yield break;
            yield return parent;
        }
    }
}
