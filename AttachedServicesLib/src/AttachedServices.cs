using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;

namespace AttachedServicesLib
{
    /// <summary>
    /// Provides the attached properties AttachedObject and ServiceProvider which are associated to a DependencyObject. 
    /// As well as the GetService()-methods to retrieve a Service of a specified type.
    /// </summary>
    public static class AttachedServices
    {
        /// <summary>
        /// Points from a service back to the DependencyObject it serves.
        /// ServiceProviderPropertyChanged keeps it in step: setting a provider writes the owner
        /// here, and replacing or clearing it clears the old provider's back-reference.
        /// </summary>
        public static readonly DependencyProperty AttachedObjectProperty;
        
        /// <summary>
        /// A reference to the DependencyObject that defined the using a resource key.
        /// This property is set when the service object is defined by using a resource.
        /// </summary>
        public static readonly DependencyProperty ServiceProviderProperty;

        /// <summary>
        /// A key which is used to identify a object in the visual tree
        /// </summary>
        public static readonly DependencyProperty KeyProperty;

        /// <summary>
        /// Records the key a service was found under, so GetKeyInherited can still return a key for
        /// a service that has no Key of its own.
        /// </summary>
        internal static readonly DependencyProperty FoundOnKeyProperty;

        private static readonly object _syncObject;

        /// <summary>
        /// Stays null until LoadResourceDictionary runs; until then GetServiceInResources skips it.
        /// </summary>
        private static ResourceDictionary _services;

        private static readonly XamlTypeMapper _defaultXamlTypeMapper;

        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        static AttachedServices()
        {
            AttachedObjectProperty = DependencyProperty.RegisterAttached("AttachedObject", typeof(object), typeof (AttachedServices));
            
            ServiceProviderProperty = DependencyProperty.RegisterAttached("ServiceProvider", typeof(IExServiceProvider), typeof (AttachedServices),
                                                                           new PropertyMetadata(ServiceProviderPropertyChanged));
            KeyProperty = DependencyProperty.RegisterAttached("Key", typeof (object), typeof (AttachedServices));

            FoundOnKeyProperty = DependencyProperty.RegisterAttached("FoundOnKey", typeof(object), typeof(AttachedServices));

            _syncObject = new object();
            
            Assembly assembly = typeof (AttachedServices).Assembly;
            //Get the namespace attributes of the assembly
            List<NamespaceMapEntry> map = new List<NamespaceMapEntry>();
            // The XmlnsDefinition attributes of this assembly become the namespace map of the
            // default type mapper. This lets XAML files read by LoadXamlFile use the assembly's
            // XML namespaces without an explicit assembly reference.
            object[] attrs = assembly.GetCustomAttributes(typeof(XmlnsDefinitionAttribute), true);
            foreach (XmlnsDefinitionAttribute attr in attrs)
            {
                map.Add(new NamespaceMapEntry()
                             {
                                 AssemblyName = attr.AssemblyName ?? assembly.FullName,
                                 ClrNamespace = attr.ClrNamespace,
                                 XmlNamespace = attr.XmlNamespace
                             });
            }
            //Initialize the default mapper
            _defaultXamlTypeMapper = new XamlTypeMapper(new string[0], map.ToArray());
        }

        #region AttachedObject and ServiceProvider: Get/Set/Changed-Methods
        
        public static object GetAttachedObject(DependencyObject obj)
        {
            return obj.GetValue(AttachedObjectProperty);
        }

        public static void SetAttachedObject(DependencyObject obj, object value)
        {
            obj.SetValue(AttachedObjectProperty, value);
        }

        public static IExServiceProvider GetServiceProvider(DependencyObject obj)
        {
            if (obj == null)
                return null;
            // The attached provider takes precedence. An object that implements IExServiceProvider
            // itself is used only when no provider is attached.
            IExServiceProvider sp = obj.GetValue(ServiceProviderProperty) as IExServiceProvider;
            return sp ?? obj as IExServiceProvider;
        }

        public static void SetServiceProvider(DependencyObject obj, IExServiceProvider value)
        {
            obj.SetValue(ServiceProviderProperty, value);
        }

        private static void ServiceProviderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast assumes every provider set here is a DependencyObject; a provider that is
            // not one throws an InvalidCastException.
            if (e.OldValue != null)
            {
                ((DependencyObject) e.OldValue).ClearValue(AttachedObjectProperty);
            }
            if (e.NewValue != null)
            {
                ((DependencyObject) e.NewValue).SetValue(AttachedObjectProperty, d);
            }
        }

        #endregion

        #region Key: Get/Set

        /// <summary>
        /// Returns the value of the Key property or null
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static object GetKey(object obj)
        {
            if (obj == null)
                return null;

            DependencyObject depObj = obj as DependencyObject;
            if (depObj != null)
            {
                return depObj.GetValue(KeyProperty);
            }
            return null;
        }

        /// <summary>
        /// Returns the value of of the Key property. If its null it searches the visual tree upwards until it finds a object with a key
        /// The keyword is 'Inherited' because the property is not inherited / inheritable.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static object GetKeyInherited(object obj)
        {
            if (obj == null)
                return null;

            DependencyObject depObj = obj as DependencyObject;
            if (depObj != null)
            {
                // Order of lookup: the object's own Key, then the key inherited through the object
                // it is attached to (recursively), then the key it was found under. This walks
                // AttachedObject links, not the visual tree.
                return depObj.GetValue(KeyProperty) ?? 
                    GetKeyInherited(GetAttachedObject(depObj)) ??
                    GetFoundOnKey(depObj);
            }
            return null;
        }

        public static void SetKey(DependencyObject obj, object value)
        {
            obj.SetValue(KeyProperty, value);
        }

        #endregion

        #region FoundOnKey Property

        internal static object GetFoundOnKey(DependencyObject obj)
        {
            return obj.GetValue(FoundOnKeyProperty);
        }

        /// <summary>
        /// Returns obj unchanged, so callers can wrap a return value in it. A null value clears the
        /// key instead of storing null, and objects that are not DependencyObjects pass through
        /// untouched.
        /// </summary>
        internal static object SetFoundOnKey(object obj, object value)
        {
            DependencyObject depObj = obj as DependencyObject;
            if (depObj != null)
            {
                if (value != null)
                    depObj.SetValue(FoundOnKeyProperty, value);
                else
                    depObj.ClearValue(FoundOnKeyProperty);
            }
            return obj;
        }

        #endregion

        #region GetService-Methods

        /// <summary>
        /// This is the method everything else leads to.
        /// It searches the specified service and key code associated to an object in the specified collection.
        /// If it doesn't find one it abandons the enumeration, tries to call the GetService-method of a provider service with a corresponding type
        /// or falls back to a fallback stratergy, if it exists. As a last fallback the method tries to find the service in the resource dictionary.
        /// </summary>
        /// <param name="serviceType"></param>
        /// <param name="objects"></param>
        /// <returns></returns>
        public static object GetService(Type serviceType, object key, IEnumerable objects)
        {
            if (serviceType == null)
                throw new ArgumentNullException("serviceType");
            if (objects == null)
                return null;

            //Search the objects
            foreach (object obj in objects)
            {
                if (obj == null)
                    continue; //Dont select null objects
                //Key		
                DependencyObject depObject = obj as DependencyObject;
                if (depObject != null)
                {
                    // Once a key is derived from the first DependencyObject, that key stays fixed
                    // for every later object in the enumeration and for the resource pass.
                    if (key == null)
                        key = GetKeyInherited(depObject);
                    IExServiceProvider sp = GetServiceProvider(depObject);
                    if (sp != null)
                    {
                        object service = sp.GetService(serviceType, key, obj);
                        if (service != null)
                            return SetFoundOnKey(service, key);
                    }
                }                
                //Check the instance itself
                object objResult = ResolveService(serviceType, key, obj, obj, true);
                if (objResult != null)
                {
                    return SetFoundOnKey(objResult, key);
                }

                //Check for fallback support
                if (serviceType != typeof(IServiceLookupFallbackStratergy))
                {
                    IServiceLookupFallbackStratergy fallback = GetService<IServiceLookupFallbackStratergy>(obj);
                    if (fallback != null)
                    {
                        // A fallback's own Key replaces the current key. The result is then tagged
                        // with the key that actually found it.
                        object fKey = fallback.Key ?? key;
                        objResult = GetService(serviceType, fKey, fallback.GetObjects(obj));
                        if (objResult != null)
                            return SetFoundOnKey(objResult, fKey);
                    }
                }                
            }

            //Otherwise try to find by Resources
            foreach (object obj in objects)
            {
                if (obj == null)
                    continue; //Dont select null objects
                // The resource key is the requesting object's runtime type. GetServiceInResources
                // retries with each base type in turn.
                object objResult = GetServiceInResources(serviceType, obj.GetType(), key, obj);
                if (objResult != null)
                    return SetFoundOnKey(objResult, key);
            }

            return null;
        }

        /// <summary>
        /// Checks if the passed collection objs has at least one element
        /// </summary>
        /// <param name="serviceType"></param>
        /// <param name="mustExist"></param>
        /// <param name="key"></param>
        /// <param name="objs"></param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="NoAttachedServiceFoundException"></exception>
        /// <returns></returns>
        public static object GetServiceByKey(Type serviceType, bool mustExist, object key, params object[] objs)
        {
            // With no objects and mustExist false, the lookup still continues and returns null.
            // With mustExist true, an ArgumentNullException is thrown even for an empty, non-null
            // array.
            if (objs == null || objs.Length == 0)
            {
                if (mustExist)
                    throw new ArgumentNullException("objs", string.Format(Resources.Exceptions.NoObjectForAttachedService, serviceType));
            }
            object service = GetService(serviceType, key, objs);
            if (service != null)
                return service;
            if (mustExist)
                throw new NoAttachedServiceFoundException(serviceType, key, objs);

            return null;
        }

        /// <summary>
        /// Passes the arguments to GetService(Type, object, object[]) without checking objs
        /// </summary>
        /// <param name="serviceType"></param>
        /// <param name="key"></param>
        /// <param name="objects"></param>
        /// <returns></returns>
        public static object GetServiceByKey(Type serviceType, object key, params object[] objects)
        {
            return GetService(serviceType, key, objects);
        }

        /// <summary>
        /// Passes the arguments to GetService(Type, object, object[]) if there is at least one element in objects
        /// </summary>
        /// <param name="serviceType"></param>
        /// <param name="objects"></param>
        /// <returns></returns>
        public static object GetService(Type serviceType, params object[] objects)
        {
            if (objects == null || objects.Length == 0)
                return null;
            return GetService(serviceType, null, objects);
        }

        /// <summary>
        /// Passes the arguments to GetServiceByKey(Type, bool, object, object[]) with a null key
        /// </summary>
        /// <param name="serviceType"></param>
        /// <param name="mustExist"></param>
        /// <param name="objects"></param>
        /// <returns></returns>
        public static object GetService(Type serviceType, bool mustExist, params object[] objects)
        {
            return GetServiceByKey(serviceType, mustExist, null, objects);
        }

        /// <summary>
        /// Calls GetService(Type, object[]) and returns an instance of defaultServiceType if necessary.
        /// </summary>
        /// <param name="serviceType"></param>
        /// <param name="defaultServiceType"></param>
        /// <param name="objects"></param>
        /// <returns></returns>
        public static object GetServiceOrDefault(Type serviceType, Type defaultServiceType, params object[] objects)
        {
            object obj = GetService(serviceType, objects);
            if (obj == null && defaultServiceType != null)
            {                
                // The default type needs a public parameterless constructor. The new instance is
                // not attached to any object and is not stored, so each call creates a fresh one.
                obj = Activator.CreateInstance(defaultServiceType);
            }
            return obj;
        }

        public static T GetService<T>(bool mustExist, params object[] objects)
        {
            return (T)GetService(typeof(T), mustExist, objects);
        }

        public static T GetServiceByKey<T>(object key, params object[] objects)
        {
            return (T)GetServiceByKey(typeof(T), false, key, objects);
        }

        public static T GetServiceByKey<T>(bool mustExist, object key, params object[] objects)
        {
            return (T)GetServiceByKey(typeof(T), mustExist, key, objects);
        }

        public static T GetService<T>(params object[] objects)
        {
            return (T) GetService(typeof (T), objects);
        }

        public static T GetService<T, DefaultType>(params object[] objects)
        {
            return (T)GetServiceOrDefault(typeof(T), typeof(DefaultType), objects);
        }

        public static bool HasService(object obj, Type type)
        {
            return (GetService(type, obj) != null);
        }

        public static bool HasService<T>(object obj)
        {
            return HasService(obj, typeof(T));
        }
        
        #endregion

        #region Service-Setting Methods

        /// <summary>
        /// Adds one or more elements to the collection of an IAttachedServicesProvider attached to obj via AttachedObjectProperty.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj">An instance of DependencyObject to which an IAttachedServicesProvider must be attached.</param>
        /// <param name="services">One or more instances which should be added to Services of the IAttachedServicesProvider.</param>
        /// <exception cref="ArgumentNullException">There is no DependencyObject attached obj to AttachedObject.</exception>
        /// <exception cref="ArgumentException">No service-provider attached to DependencyObject obj via AttachedObject.</exception>
        public static T AddServices<T>(T obj, params object[] services)
            where T:DependencyObject
        {
            // Nothing to add returns default(T), which is null, rather than obj. Callers that
            // chain on the result must handle this.
            if (services == null || services.Length == 0)
                //No service to add
                return default(T);

            if (obj == null)
                throw new ArgumentNullException("obj");

            // A provider is created and attached only when none exists. An existing provider that
            // is not an IAttachedServicesProvider causes the ArgumentException below.
            IExServiceProvider serviceProvider = GetServiceProvider(obj);
            if (serviceProvider == null)
            {
                serviceProvider = new AttachedServicesProvider();
                SetServiceProvider(obj, serviceProvider);
            }
            IAttachedServicesProvider sp = serviceProvider as IAttachedServicesProvider;
            if (sp == null)
                throw new ArgumentException("AddServices() can only operate on object with an IAttachedServicesProvider attached.", "obj");            
            foreach (object service in services)
            {                
                sp.Services.Add(service);
            }
            return obj;
        }

        #endregion

        #region Type Checking

        public static T AssertType<T>(object service, object instance, bool allowNull) where T:class
        {
            if (instance == null && allowNull)
                return null;

            T t = instance as T;
            if (t == null)
                throw new AttachedServiceRequirementException(Resources.Exceptions.AssertTypeException, service, typeof (T), instance);
            return t;
        }

        public static T AssertType<T>(this object service, object instance) where T:class
        {
            return AssertType<T>(service, instance, false);
        }

        #endregion


        #region Resource-based service computation

        /// <summary>
        /// Loads or creates a ResourceDictionary referenced via ResourceString into _services
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static ResourceDictionary LoadResourceDictionary(Uri source)
        {
            lock (_syncObject)
            {
                // Replaces the whole shared dictionary under the lock. Readers in
                // GetServiceInResources do not take the lock.
                return _services = (ResourceDictionary) LoadXamlFile(source);
            }
        }

        public static object LoadXamlFile(Uri source)
        {
            string path = source.IsAbsoluteUri ? source.LocalPath : source.ToString();
            if (!source.IsAbsoluteUri)
            {
                // A relative Uri is resolved against the folder of this library's assembly, not
                // the working directory.
                path = Path.Combine(Path.GetDirectoryName(typeof(AttachedServices).Assembly.Location), path);
            }
            using (Stream s = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                ParserContext context = new ParserContext() { XamlTypeMapper = _defaultXamlTypeMapper, BaseUri = new Uri(path, UriKind.Absolute) };
                return XamlReader.Load(s, context);
            }
        }

        private static object GetServiceInResources(Type serviceType, object resourceKey, object key, object objectRequestingService)
        {
            object resource = null;
            
                                    
            if (_services != null && _services.Contains(resourceKey))
                resource = _services[resourceKey];
            else if (Application.Current != null)
            {
                //Check Application.Current.Resources
                ResourceDictionary appResources = Application.Current.Resources;
                if (appResources.Contains(resourceKey))
                {
                    resource = appResources[resourceKey];
                }
            }
            if (resource != null)
                return ResolveService(serviceType, key, resource, objectRequestingService, true);

            // Walks up the inheritance chain one base type per call and stops after object, whose
            // BaseType is null. Example: for a Button key it tries Button, then ButtonBase, then
            // ContentControl and so on.
            Type keyType = resourceKey as Type;
            if (keyType != null)
            {
                Type resType = keyType.BaseType;
                if (resType != null)
                {
                    //Try again
                    object obj = GetServiceInResources(serviceType, resType, key, objectRequestingService);
                    if (obj != null)
                        return obj;
                }
            }

            return null;
        }
        #endregion

        public static IEnumerable EnumerateAll(params object[] collections)
        {            
            foreach (object o in collections)
            {
                // Only ICollection is flattened, and only one level deep. Other IEnumerables, such
                // as strings, are yielded as single items.
                if (o is ICollection)
                {
                    foreach(object so in ((ICollection) o))
                    {
                        yield return so;
                    }
                } else
                    yield return o;
            }
        }

        public static XamlTypeMapper DefaultXamlTypeMapper
        {
            get
            {
                return _defaultXamlTypeMapper;
            }
        }

        #region Generic GetService-Methods

        internal static object Invoke_IProviderService_GetService(Type actualProviderType, object providerInstance, object objectRequestingService)
        {
            if (providerInstance == null)
                return null;

            //Call "GetService"
            MethodInfo mtd = actualProviderType.GetMethod("GetService");			
            if (mtd == null)
                throw new ArgumentException("The ProviderService does not implement GetService().", "actualProviderType");

            //Get the reference
            try
            {                               
                return mtd.Invoke(providerInstance, new object[] {objectRequestingService});
            }
            catch(TargetInvocationException ex)
            {
                // Rethrowing the inner exception lets callers see the provider's own exception
                // instead of the reflection wrapper, although the original stack trace is lost.
                throw ex.InnerException;
            }
        }

        /// <summary>
        /// Copies the provider's AttachedObject and ServiceProvider onto a newly built
        /// DependencyObject service, so its own lookups start from the same context. A service that
        /// already has a provider throws rather than having it overwritten.
        /// </summary>
        internal static object InitConstructedService(object service, DependencyObject providerService)
        {
            if (providerService == null)
                return service;

            DependencyObject depObj = service as DependencyObject;
            if (depObj != null)
            {
                object obj = GetAttachedObject(providerService);
                if (obj != null)
                    SetAttachedObject(depObj, obj);

                IExServiceProvider sp = GetServiceProvider(providerService);
                if (sp != null)
                {
                    IExServiceProvider existingSp = GetServiceProvider(depObj);
                    if (existingSp != null)
                        throw new AttachedServiceException(providerService.GetType(), null, null, string.Format(Resources.Exceptions.ServicePropertyAlreadyInitialised, ServiceProviderProperty.Name, service));
                    SetServiceProvider(depObj, sp);
                }
            }
            return service;
        }

        /// <summary>
        /// Creates an instance of serviceType and initialises it (for DependencyObject instances AttachedObject and ServiceProvider).
        /// </summary>
        /// <param name="serviceType"></param>
        /// <param name="providerService"></param>
        /// <param name="objectRequestingService"></param>
        /// <returns></returns>
        public static object CreateService(Type serviceType, DependencyObject providerService, object objectRequestingService)
        {
            object service = null;
            if (objectRequestingService != null)
            {
                // Uses the last public single-argument constructor whose parameter accepts the
                // requester. If none matches, the parameterless constructor is used.
                foreach (ConstructorInfo con in serviceType.GetConstructors())
                {
                    ParameterInfo[] pars = con.GetParameters();
                    if (pars.Length == 1)
                    {
                        if (pars[0].ParameterType.IsAssignableFrom(objectRequestingService.GetType()))
                        {
                            try
                            {
                                service = Activator.CreateInstance(serviceType, new object[] {objectRequestingService});
                            } catch(TargetInvocationException ex)
                            {
                                throw ex.InnerException;
                            }
                        }
                    }
                }
            }
            if (service == null)
                service = Activator.CreateInstance(serviceType);
            // overrideDefault is false, so a created instance that already is a serviceType is
            // returned as it is.
            return ResolveService(serviceType, null, service, objectRequestingService, false);
        }

        internal static object GetServiceFromProvider(Type serviceType, object obj, object objectRequestingService)
        {
            Type provType = GenericsHelper.Supports(obj, typeof(IProviderService<>), serviceType);
            if (provType != null)
            {                
                object provideResult = Invoke_IProviderService_GetService(provType, obj, objectRequestingService);
                if (provideResult != null)
                {
                    InitConstructedService(provideResult, obj as DependencyObject);
                    return ResolveService(serviceType, null, provideResult, objectRequestingService, false);
                }
            }
            return null;
        }

        /// <summary>
        /// overrideDefault true skips the early return for a plain type match. The match is then
        /// accepted only when key is null or equals obj's inherited key. A result from a provider
        /// is resolved again recursively until it is itself of serviceType.
        /// </summary>
        internal static object ResolveService(Type serviceType, object key, object obj, object objectRequestingService, bool overrideDefault)
        {
            if (!overrideDefault)
            {
                if (serviceType.IsInstanceOfType(obj))
                {
                    return SetFoundOnKey(obj, key);
                }
            }

            //Now lets try to obtain the service by the provider-service interface
            object res = null;
            IExServiceProvider sp = obj as IExServiceProvider;
            if (sp != null)
                res = sp.GetService(serviceType, key, objectRequestingService);                    

            if (key == null || Equals(key, GetKeyInherited(obj)))
            {
                //First attempt
                if (res == null)
                    res = GetServiceFromProvider(serviceType, obj, objectRequestingService);
                
                if (res == null)
                {
                    //Else try direct instance attribution again (but now with the result if any)
                    if (serviceType.IsInstanceOfType(obj))
                    {
                        return SetFoundOnKey(obj, key);
                    }
                }
            }
            return (res != null) ? SetFoundOnKey(ResolveService(serviceType, key, res, objectRequestingService, false), key) : null;
        }

        #endregion

        #region Commons

        public static void AssertServiceInUse(bool inUse, object service)
        {
            if (service == null)
                throw new ArgumentNullException("service");
            if (inUse)
            {
                // Skips this method's frame, so frame 0 is the caller whose name appears in the
                // exception message.
                StackTrace trace = new StackTrace(1);
                AssertServiceInUse(inUse, service, trace.GetFrame(0).GetMethod());
            }
        }

        public static void AssertServiceInUse(bool inUse, object service, MethodBase methodInfo)
        {
            if (service == null)
                throw new ArgumentNullException("service");
            if (methodInfo == null)
                throw new ArgumentNullException("methodInfo");
            if (inUse)
            {
                throw new AttachedServiceException(service.GetType(), string.Format(Resources.Exceptions.ServiceInUse, service, methodInfo.DeclaringType.Name + "." + methodInfo.Name));
            }
        }

        #endregion

        #region Service-based methods

        public static void CallServiceByKey<T>(object key, object[] objs, Action<T> actionIfExists, Action actionIfNotExists) 
            where T:class
        {
            T service = GetServiceByKey<T>(key, objs);
            // actionIfNotExists also runs when a service was found but actionIfExists is null.
            if (service != null && actionIfExists != null)
            {
                actionIfExists(service);
            }
            else if (actionIfNotExists != null)
            {
                actionIfNotExists();
            }
        }

        public static void CallServiceByKey<T>(object key, object[] objs, Action<T> actionIfExists) 
            where T:class
        {
            CallServiceByKey(key, objs, actionIfExists, null);
        }

        public static void CallService<T>(object[] objs, Action<T> actionIfExists, Action actionIfNotExists) 
            where T : class
        {
            CallServiceByKey(null, objs, actionIfExists, actionIfNotExists);
        }

        public static void CallService<T>(object[] objs, Action<T> actionIfExists)
            where T : class
        {
            CallServiceByKey(null, objs, actionIfExists);
        }

        public static void CallService<T>(object obj, Action<T> actionIfExists)
            where T : class
        {
            CallServiceByKey(null, new object[] { obj }, actionIfExists);
        }

        #endregion
    }
}
