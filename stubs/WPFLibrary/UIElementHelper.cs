// Stand-in for the WPF helper library (assembly WPFLibrary): element tree searches.
using System.Windows;

namespace WPFLibrary
{
    public static class UIElementHelper
    {
        /// <summary>
        /// The first element of type T in the logical tree of element, element itself included,
        /// searched depth first; null when there is none. The logical tree holds the content of
        /// controls that have not been templated yet.
        /// </summary>
        public static T Find<T>(UIElement element)
            where T : class
        {
            return Search<T>(element);
        }

        private static T Search<T>(DependencyObject element)
            where T : class
        {
            T found = element as T;
            if (found != null)
                return found;
            foreach (object child in LogicalTreeHelper.GetChildren(element))
            {
                DependencyObject childElement = child as DependencyObject;
                if (childElement != null)
                {
                    found = Search<T>(childElement);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }
    }
}
