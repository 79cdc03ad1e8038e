using System;

namespace Zenrilio.SyncCore.Common.ExtensionMethods
{
    public static class TypeUtils
    {
        /// <summary>
        /// Gets the <see cref="System.Type"/> with the specified <paramref name="interfaceType"/> type.
        /// </summary>
        /// <param name="type">The <see cref="System.Type"/> object that contains method information to get.</param>
        /// <param name="interfaceType">The type of the interface.</param>
        /// <returns>An interface the specified <paramref name="interfaceType"/> type.</returns>
        public static Type GetInterface(this Type type, Type interfaceType)
        {
            if (type == null) throw new ArgumentNullException("type");
            if (interfaceType == null) throw new ArgumentNullException("interfaceType");
            // A class type is rejected up front, so that a null result can only mean the interface
            // is not implemented.
            if (!interfaceType.IsInterface) throw new ArgumentException("Only interface types are allowed.", "interfaceType");

            return type.GetInterface(interfaceType.FullName);
        }

        /// <summary>
        /// Gets the <see cref="System.Type"/> with the specified <typeparamref name="TInterface"/> type.
        /// </summary>
        /// <typeparam name="TInterface">The type of the interface.</typeparam>
        /// <param name="type">The <see cref="System.Type"/> object that contains method information to get.</param>
        /// <returns>An interface the specified <typeparamref name="TInterface"/> type.</returns>
        public static Type GetInterface<TInterface>(this Type type)
        {
            // Generic shorthand for GetInterface(type, typeof(TInterface)), with the same argument
            // checks.
            return GetInterface(type, typeof(TInterface));
        }



        /// <summary>
        /// Determines whether the specified type is an implementation of the the provided interface type.
        /// </summary>
        /// <param name="type">The <see cref="System.Type"/> to test.</param>
        /// <param name="interfaceType">The type of the interface.</param>
        /// <returns>true if the specified type represents a class that implements the given interface type.</returns>
        public static bool IsImplementationOf(this Type type, Type interfaceType)
        {
            if (type == null) throw new ArgumentNullException("type");
            if (interfaceType == null) throw new ArgumentNullException("interfaceType");
            if (!interfaceType.IsInterface) throw new ArgumentException("Only interface types are allowed.", "interfaceType");

            // Non-null means the type itself or one of its base types implements the interface.
            return type.GetInterface(interfaceType) != null;
        }

        /// <summary>
        /// Determines whether the specified type is an implementation of the the provided interface type.
        /// </summary>
        /// <typeparam name="TInterface">The type of the interface.</typeparam>
        /// <param name="type">The <see cref="System.Type"/> to test.</param>
        /// <returns>true if the specified type represents a class that implements the given interface type.</returns>
        public static bool IsImplementationOf<TInterface>(this Type type)
        {
            // Generic shorthand that forwards to the Type overload, so a non-interface TInterface
            // throws ArgumentException.
            return type.IsImplementationOf(typeof(TInterface));
        }
    }
}
