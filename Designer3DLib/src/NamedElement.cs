/*
 * Plain holder that pairs a name string with a scene DependencyObject.
 */
using System.Windows;

namespace Designer3DLib
{
    public class NamedElement
    {
        public string Name { get; set; }
        public DependencyObject SceneElement { get; set; }
       
    }
}
