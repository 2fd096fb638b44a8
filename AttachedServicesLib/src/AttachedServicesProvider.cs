/*
 * Holds a XAML-declared list of service objects and answers lookups by type and optional key. A
 * lookup returns either a matching instance or an IProviderService<T> entry for that type, and the
 * chosen object is passed through AttachedServices.ResolveService. The provider keeps every listed
 * service pointed at the same attached object. When its own AttachedObject attached property
 * changes, all entries are updated, and entries added to or removed from the collection are
 * attached or detached as they come and go. ServicesCollection makes Clear remove items one at a
 * time so that clearing also detaches them.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Markup;
using System.Collections;

namespace AttachedServicesLib {
    [ContentProperty("Services")]
    public class AttachedServicesProvider : DependencyObject, IAttachedServicesProvider
    {
        readonly ServicesCollection _services = new ServicesCollection();

        public AttachedServicesProvider()
        {
            _services.CollectionChanged += _services_CollectionChanged;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Only a change of the provider's own attached object is pushed to the services; other
            // property changes just run the base handler.
            if (e.Property == AttachedServices.AttachedObjectProperty)
            {
                UpdateAttachedObjectProperty(_services, e.NewValue as DependencyObject);
            }
        }

        public object GetService(Type serviceType, object key, object objectRequestingService)
        {
            var result = new List<ServiceMatch>();
            // The list is walked from last to first, so matches are collected in reverse
            // declaration order.
            for (int i = _services.Count - 1; i >= 0; i--)
            {
                object obj = _services[i];

                //gleicher Typ = Volltreffer
                bool isType = serviceType.IsInstanceOfType(obj);
                // An entry that is not itself of the requested type can still match as a provider
                // for that type, which is marked by a non-null result from
                // GenericsHelper.Supports.
                Type providerType = isType ? null : GenericsHelper.Supports(obj, typeof(IProviderService<>), serviceType);
                if (isType || providerType != null)
                {
                    //auf berenstimmten Key und Type prüfen - Type ist in jedem Fall gegeben
                    object objKey = AttachedServices.GetKey(obj);
                    // A keyed entry matches only a query with an equal key, while an unkeyed entry
                    // matches any query and is recorded without a key. For example, querying key
                    // "A" over X(key "A") and Y(no key) records X as keyed and Y as unkeyed.
                    if (key != null)
                    {
                        if (key.Equals(objKey))
                        {
                            result.Add(new ServiceMatch { Key = key, ServiceInstance = obj, ProviderImplementation = providerType });
                            continue;
                        }
                    }
                    //gib ein Objekt zurück das auf jedenfall geht.
                    if (objKey == null)
                    {
                        result.Add(new ServiceMatch { ServiceInstance = obj, ProviderImplementation = providerType});
                    }
                }
            }
            ServiceMatch retValue = null;
            // Keyed matches win over unkeyed ones, so in the example above the keyed pass returns
            // X and Y is never considered. With no keyed match the unkeyed pass runs, and null
            // comes back when neither pass finds anything.
            if (result != null) retValue = CheckForAmbigious(result, true);
            if (retValue == null) retValue = CheckForAmbigious(result, false);
            if (retValue != null) return AttachedServices.ResolveService(serviceType, retValue.Key, retValue.ServiceInstance, objectRequestingService, true);
            return null;
        }

        class ServiceMatch
        {
            public object ServiceInstance;
            public Type ProviderImplementation;
            public object Key;
        }

        /// <summary>
        /// Returns the single match of the requested kind (keyed or unkeyed), or null if there is
        /// none. It throws when two or more matches of that kind exist, so two unkeyed services of
        /// one type make every key-less query for that type fail.
        /// </summary>
        ServiceMatch CheckForAmbigious(IEnumerable<ServiceMatch> result, bool hasKey)
        {
            ServiceMatch retValue = null;
            foreach (ServiceMatch match in result)
            {
                if (hasKey ? match.Key == null : match.Key != null) continue;
                if (retValue != null) throw new InvalidOperationException(String.Format(Resources.Exceptions.AmbigiousServiceQuery, match.ServiceInstance, match.Key));
                retValue = match;
            }
            return retValue;
        }

        public object GetService(Type serviceType)
        {
            return GetService(serviceType, null, null);
        }

        public T GetService<T>(object key)
        {
            return (T)GetService(typeof(T), key, null);
        }

        public T GetService<T>()
        {
            return (T)GetService(typeof(T));
        }

        #region Services
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ServicesCollection Services
        {
            get
            {
                return _services;
            }
        }
        #endregion

        private void _services_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Reset:
                case NotifyCollectionChangedAction.Replace:
                    // Old items are detached first and new items then take the provider's current
                    // attached object, so a Replace moves the attachment from the replaced item to
                    // its successor.
                    if (e.OldItems != null)
                    {
                        UpdateAttachedObjectProperty(e.OldItems, null); /* remove the old ones */
                    }
                    if (e.NewItems != null)
                    {
                        UpdateAttachedObjectProperty(e.NewItems, AttachedServices.GetAttachedObject(this));
                    }
                    break;
            }
        }

        /// <summary>
        /// IAttachedService implementations are checked first and receive the value through their
        /// property, even when it is null. Other DependencyObjects get the attached property set,
        /// or cleared when the value is null, and anything else is left untouched.
        /// </summary>
        private static void UpdateAttachedObjectProperty(IList services, object newAttachedObject)
        {
            foreach (var obj in services)
            {
                var asImpl = obj as IAttachedService;
                if (asImpl != null)
                {
                    asImpl.AttachedObject = newAttachedObject;
                }
                else
                {
                    var service = obj as DependencyObject;
                    if (service != null)
                    {
                        if (newAttachedObject != null) AttachedServices.SetAttachedObject(service, newAttachedObject);
                        else service.ClearValue(AttachedServices.AttachedObjectProperty);
                    }
                }
            }
        }
    }

    public class ServicesCollection : System.Collections.ObjectModel.ObservableCollection<object>
    {
        /// <summary>
        /// Reset carries no old items, so Clear removes them one by one for the provider to detach.
        /// </summary>
        protected override void ClearItems()
        {
            while (Count > 0) RemoveAt(Count - 1);
        }
    }

    public interface IExServiceProvider : IServiceProvider
    {
        object GetService(Type serviceType, object key, object objectRequestingService);
    }

    public interface IAttachedServicesProvider : IExServiceProvider
    {
        ServicesCollection Services { get; }
    }

    public interface IAttachedService
    {
        object AttachedObject { get; set; }
    }

    public interface IProviderService<T>
    {
        T GetService(object objectRequestingService);
    }

    /// <summary>
    /// This interface allows you to use key/value pairs instead of attached properties to find a certain service
    /// </summary>
    public interface IServiceLookupFallbackStratergy
    {
        System.Collections.IEnumerable GetObjects(object obj);
        object Key { get; set; }
    }
}
