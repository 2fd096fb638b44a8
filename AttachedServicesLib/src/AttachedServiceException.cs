/*
 * Carries the requested service type, the lookup key and the searched objects along with the
 * message of a failed lookup. It also formats those objects as a readable list of types for
 * derived exceptions to use in their messages.
 */
using System;

namespace AttachedServicesLib
{

    public class AttachedServiceException : InvalidOperationException
    {
        public Type ServiceType;
        public object Key;
        public object[] Objects;

        public AttachedServiceException(Type serviceType, object key, object[] objects, string message, Exception innerException = null) : base(message, innerException)
        {
            ServiceType = serviceType;
            Key = key;
            Objects = objects;
        }
        /// <summary>
        /// Only the service type is recorded here, so Key and Objects stay null.
        /// </summary>
        public AttachedServiceException(Type serviceType, string message, Exception innerException = null) : base(message, innerException)
        {
            ServiceType = serviceType;
        }
        /// <summary>
        /// A non-null key replaces each object's own inherited key, and null entries are skipped.
        /// Brackets depend on the array length rather than on how many entries were printed, so a
        /// string and a null with no keys give "[System.String]".
        /// </summary>
        protected static string ArrayToTypes(object key, object[] objs)
        {
            if (objs.Length == 0) return "(empty)";

            string retValue = "";
            foreach (object o in objs)
            {
                if (o == null) continue;
                retValue += o.GetType();
                object objKey = key ?? AttachedServices.GetKeyInherited(o);
                if (objKey != null) retValue += String.Format("(Key={0})", objKey);
                retValue += ", ";
            }
            if (retValue != "")
            {
                retValue = retValue.Remove(retValue.Length - 2, 2);
                if (objs.Length > 1) retValue = "[" + retValue + "]";
            }
            else retValue = "(no valid objects)";
            return retValue;
        }
    }
}
