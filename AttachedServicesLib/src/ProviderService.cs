/*
 * Supplies the provider-side pieces of the attached services system. ProviderService<T> creates a
 * service on demand and can style it, and DynamicService<T> loads one from a XAML file. Both hand
 * their result to AttachedServices, which creates or resolves it for the requesting object. Two
 * Binding subclasses bind from the target to itself or through its chain of attached objects, and
 * SelfBinding shares one converter instance per converter type across all bindings.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Collections.Generic;

namespace AttachedServicesLib
{
    public class ProviderServiceBase : DependencyObject
    {
        #region Properties
        Type _actualType;
        /// <summary>
        /// When set, the service is created as this type instead of T, and the cast to T in
        /// GetService throws if it is not compatible.
        /// </summary>
        public Type ActualType { get => _actualType; set => _actualType = value; }
        #endregion //Properties

        #region DependencyProperties
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register("Style", typeof(Style), typeof(ProviderServiceBase), null);
        #endregion //DependencyProperties

        #region Constructors
        protected ProviderServiceBase()
        { }
        #endregion //Constructors
    }

    /// <summary>
    /// This class is derived from the ProviderService and allows you to set a style 
    /// for the resulting service.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [ContentProperty("Setters")]
    public class ProviderService<T> : ProviderServiceBase, IProviderService<T>
    {
        #region Properties
        /// <summary>
        /// Gets or sets the style for the attached service.
        /// </summary>
        /// <value>The style.</value>
        public Style Style
        {
            get
            {
                return (Style)GetValue(StyleProperty);
            }
            set
            {
                SetValue(StyleProperty, value);
            }
        }
        #endregion //Properties

        #region GetService
        public T GetService(object objectRequestingService)
        {
            // Style is applied only to FrameworkElement and FrameworkContentElement results; any
            // other service is returned unstyled.
            var service = (T)AttachedServices.CreateService(ActualType ?? typeof(T), this, objectRequestingService);
            if (Style == null) return service;
            if (service is FrameworkElement)
            {
                ((FrameworkElement)(object)service).Style = Style;
                return service;
            }
            if (service is FrameworkContentElement)
            {
                ((FrameworkContentElement)(object)service).Style = Style;
            }
            return service;
        }
        #endregion
    }

    /// <summary>
    /// This allows you to create a ProviderService from binding.
    /// </summary>
    public class SelfBinding : Binding
    {
        static IDictionary<Type, IValueConverter> _converters;
        static readonly object _syncObject = new object();
        Type _converterType;

        public SelfBinding()
        {
            // RelativeSource.Self makes the binding read from the element it is applied to.
            RelativeSource = RelativeSource.Self;
        }

        public SelfBinding(string path) : base(path)
        {
            RelativeSource = RelativeSource.Self;
        }

        public Type ConverterType
        {
            get
            {
                return _converterType;
            }

            set
            {
                _converterType = value;
                IValueConverter obj;
                if (_converterType != null)
                {
                    // The cache is static and shared by all bindings, so access goes through one
                    // lock. Each converter type is instantiated once through its parameterless
                    // constructor, and that same instance is reused afterwards.
                    lock (_syncObject)
                    {
                        if (_converters == null) _converters = new Dictionary<Type, IValueConverter>();
                        if (!_converters.TryGetValue(value, out obj))
                        {
                            _converters[value] = obj = (IValueConverter)Activator.CreateInstance(value);
                        }
                        Converter = obj;
                    }
                }
                else Converter = null;
            }
        }
    }

    /// <summary>
    /// This allows you to create a ProviderService from binding on the attached object.
    /// </summary>
    public class AttachedObjectBinding : SelfBinding
    {
        PropertyPath _path;
        int _parentLevel;

        public AttachedObjectBinding()
        {
            UpdateBasePath();
        }
        public AttachedObjectBinding(string path) : base(path)
        {
            // The base constructor already set a plain path; keeping it here lets UpdateBasePath
            // rebuild it behind the attached object chain.
            _path = new PropertyPath(path);
            UpdateBasePath();
        }

        public int ParentLevel
        {
            get
            {
                return _parentLevel;
            }
            set
            {
                // ParentLevel counts extra hops: 0 reads from the attached object, and 1 reads
                // from that object's own attached object.
                _parentLevel = value;
                UpdateBasePath();
            }
        }

        public new PropertyPath Path
        {
            get
            {
                return _path;
            }
            set
            {
                _path = value;
                UpdateBasePath();
            }
        }

        /// <summary>
        /// For example, ParentLevel 1 and Path "Name" build ".(0).(1)", which is trimmed to
        /// "(0).(1)" and extended to "(0).(1).Name", with both indices bound to
        /// AttachedObjectProperty. The user path's own parameters are appended after these entries.
        /// </summary>
        protected void UpdateBasePath()
        {
            var parentProperties = new object[_parentLevel + 1];
            string relPath = "";
            for (int i = 0; i < _parentLevel + 1; i++)
            {
                relPath += ".(" + i + ")";
                parentProperties[i] = AttachedServices.AttachedObjectProperty;
            }
            relPath = relPath.Remove(0, 1);
            if (_path != null && !string.IsNullOrEmpty(_path.Path)) relPath += "." + _path.Path;
            base.Path = new PropertyPath(relPath, parentProperties);
            if (_path != null)
            {
                foreach (object param in _path.PathParameters) base.Path.PathParameters.Add(param);
            }
        }
    }

    public class DynamicService<T> : DependencyObject, IProviderService<T>
    {
        public Uri Source { get => (Uri)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(Uri), typeof(DynamicService<T>));

        public T GetService(object objectRequestingService)
        {
            // A null load yields default(T), and an object not assignable to T raises
            // AttachedServiceException naming this provider type and the loaded type.
            var obj = AttachedServices.LoadXamlFile(Source);
            if (obj == null) return default(T);
            if (!typeof(T).IsAssignableFrom(obj.GetType())) throw new AttachedServiceException(GetType(), string.Format(Resources.Exceptions.ProviderTypeNotCompatibleToActualType, GetType(), obj.GetType()), null);
            obj = AttachedServices.ResolveService(typeof(T), null, obj, objectRequestingService, false);
            return (T)obj;
        }
    }
}
