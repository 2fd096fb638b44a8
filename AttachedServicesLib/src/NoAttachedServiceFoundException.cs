using System;
using AttachedServicesLib.Resources;

namespace AttachedServicesLib
{
    /// <summary>
    /// This exception occours if a service could not be found.
    /// </summary>
    public class NoAttachedServiceFoundException : AttachedServiceException
    {
        /// <summary>
        /// The message is built before the base constructor runs, so ArrayToTypes fails if objects
        /// is null.
        /// </summary>
        public NoAttachedServiceFoundException(Type serviceType, object key, object[] objects, Exception innerException = null) : 
            base(serviceType, key, objects, String.Format(Exceptions.NoAttachedServiceFound, serviceType, ArrayToTypes(key, objects)), innerException)
        {
        }
    }
}
