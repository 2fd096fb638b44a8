/*
 * Answers type-compatibility questions that plain Type.IsAssignableFrom misses for generic
 * interfaces by comparing generic type definitions and then type arguments position by position.
 * Supports finds the matching interface an instance's type implements, while IsAssignableFrom and
 * AreArgumentsAssignable call each other, so nested arguments are compared the same way.
 */
using System;

namespace AttachedServicesLib
{
    public static class GenericsHelper
    {
        public static Type Supports(Type instanceType, Type genericType, params Type[] typeArguments)
        {
            // Only interface patterns are searched; a class pattern such as List<> yields null
            // rather than an exception.
            if (!genericType.IsInterface)
                //Currently cant handle anything else than interfaces
                return null;

            foreach (Type intfType in instanceType.GetInterfaces())
            {

                if (intfType.IsGenericType && genericType.IsGenericType)
                {
                    // With no typeArguments, the first interface with a matching definition is
                    // returned whatever its arguments; otherwise an argument mismatch moves on to
                    // the next interface.
                    if (genericType.GetGenericTypeDefinition().IsAssignableFrom(intfType.GetGenericTypeDefinition()))
                    {
                        //Second check arguments
                        if (typeArguments.Length > 0 && !AreArgumentsAssignable(typeArguments, intfType.GetGenericArguments()))
                            continue;
                        return intfType;
                    }
                }
            }
            return null;
        }

        public static Type Supports(object instance, Type genericType, params Type[] typeArguments)
        {
            if (instance == null)
                return null;
            return Supports(instance.GetType(), genericType, typeArguments);
        }

        public static bool IsAssignableFrom(Type serviceType, Type instanceType)
        {
            if (serviceType.IsAssignableFrom(instanceType))
                return true;

            foreach (Type intfType in instanceType.GetInterfaces())
            {
                if (intfType.IsGenericType && serviceType.IsGenericType)
                {
                    // Example: serviceType IList<object>, instanceType List<string>: the direct
                    // check fails because IList<> is invariant, but List<string> implements
                    // IList<string>, both definitions are IList<> and string is assignable to
                    // object, so this returns true.
                    if (serviceType.GetGenericTypeDefinition().IsAssignableFrom(intfType.GetGenericTypeDefinition())
                        && AreArgumentsAssignable(serviceType.GetGenericArguments(), intfType.GetGenericArguments()))
                        return true;
                }
            }
            return false;
        }

        private static bool AreArgumentsAssignable(Type[] genericArgs, Type[] interfaceArgs)
        {
            if (interfaceArgs.Length != genericArgs.Length)
                return false;
            for (int i = 0; i < genericArgs.Length; i++)
            {
                if (!IsAssignableFrom(genericArgs[i], interfaceArgs[i]))
                    return false;
            }
            return true;
        }
    }
}
