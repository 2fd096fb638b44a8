/*
 * Builds, from markup, an instance of the closed generic DynamicService<> over the configured
 * Type, hands it Source and may tag it with an attached Key. With Type unset it returns null; all
 * three properties are read only when ProvideValue runs.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace AttachedServicesLib
{
    public class DynamicServiceExtension : MarkupExtension
    {
        private Type _type;
        private Uri _source;

        public DynamicServiceExtension()
        {
            
        }

        public DynamicServiceExtension(Type type)
        {
            Type = type;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_type != null)
            {               
                Type dynamicType = typeof (DynamicService<>).MakeGenericType(_type);
                object instance = Activator.CreateInstance(dynamicType);

                // Source is written through reflection because the closed type exists only at
                // runtime; it is passed even when null.
                dynamicType.GetProperty("Source").SetValue(instance, Source, null);
                if (Key != null)
                {
                    // The Key is attached only when the created instance is a DependencyObject;
                    // otherwise it is dropped.
                    DependencyObject dep = instance as DependencyObject;
                    if (dep != null)
                        AttachedServices.SetKey(dep, Key);
                }

                return instance;
            }

            return null;
        }
        #region Properties

        public Type Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        public Uri Source
        {
            get
            {
                return _source;
            }
            set
            {
                _source = value;
            }
        }
            
        public object Key { get; set; }
        #endregion
    }
}
