/*
 * Event data naming a dependency object and one of its dependency properties. It keeps only those
 * two references and reads the value through them when asked.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Designer3DLib
{
    #region DesignerItemChangedEventArgs
    public class DesignerItemChangedEventArgs : EventArgs
    {
        private readonly DependencyObject _object;

        private readonly DependencyProperty _property;

        public DesignerItemChangedEventArgs(DependencyObject obj, DependencyProperty property)
        {
            _object = obj;
            _property = property;
        }

        public DependencyObject Object
        {
            get
            {
                return _object;
            }
        }

        public DependencyProperty Property
        {
            get
            {
                return _property;
            }
        }

        public object NewValue
        {
            get
            {
                // The value is read on each access rather than captured when the event is raised,
                // so it shows any later change to the property.
                return _object.GetValue(_property);
            }
        }
    }
    #endregion
}
