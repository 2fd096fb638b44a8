/*
 * Builds a ProviderService<> closed over Type from markup and configures it from the extension's
 * properties before returning it. ProvideValue first checks that ActualType, when set, is
 * assignable to Type, then creates the instance and applies ActualType, Style, ServiceProvider and
 * Key only for those that are non-null; with Type unset it returns null.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;

namespace AttachedServicesLib
{
    /// <summary>
    /// A MarkupExtension which can be used to initiate an instance of ProviderService of a given type.
    /// </summary>
    public class ProviderServiceExtension : MarkupExtension
    {

        #region Fields

        private Type _serviceType;
        private Type _actualType;
        private Style _style;
        #endregion

        #region Ctors
        public ProviderServiceExtension()
        {
        }

        public ProviderServiceExtension(Type type)
        {
            Type = type;
        }
        #endregion	

        #region Overriden methods

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Type != null)
            {
                // Example: Type IFoo with ActualType Foo passes when Foo implements IFoo, while
                // ActualType string throws an AttachedServiceException before anything is created.
                if (ActualType != null && !Type.IsAssignableFrom(ActualType))
                    throw new AttachedServiceException(GetType(), string.Format(Resources.Exceptions.ProviderTypeNotCompatibleToActualType, Type, ActualType));

                Type conType = typeof(ProviderService<>).MakeGenericType(new[] { Type });

                ProviderServiceBase instance = (ProviderServiceBase)Activator.CreateInstance(conType);

                if (ActualType != null)
                    instance.ActualType = ActualType ?? Type;

                if (Style != null)
                    instance.SetValue(ProviderServiceBase.StyleProperty, Style);
                // Setting the attached ServiceProvider also runs
                // AttachedServices.ServiceProviderPropertyChanged, which points the provider's
                // AttachedObject back at this instance.
                if (ServiceProvider != null)
                    AttachedServices.SetServiceProvider(instance, ServiceProvider);
                // The Key lets AttachedServices.ResolveService match keyed lookups against this
                // provider through GetKeyInherited.
                if (Key != null)
                    AttachedServices.SetKey(instance, Key);

                return instance;
            }
            return null;
        }
        #endregion
        #region Properties

        public Type Type
        {
            get
            {
                return _serviceType;
            }
            set
            {
                _serviceType = value;
            }
        }

        public Type ActualType
        {
            get
            {
                return _actualType;
            }
            set
            {
                _actualType = value;
            }
        }

        public Style Style
        {
            get
            {
                return _style;
            }
            set
            {
                _style = value;
            }
        }

        public object Key { get; set; }
                

        public IExServiceProvider ServiceProvider { get; set; }
        #endregion
    }
}
