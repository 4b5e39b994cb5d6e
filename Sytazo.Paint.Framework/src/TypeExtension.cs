/*
 * Reflection helpers for types. They build an instance through a compiled expression, and find the
 * generic argument of an implemented interface, which TryGetSaveInfoType uses for ISavable types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Sytazo.Paint.Framework;
using Sytazo.Storage;

namespace Sytazo.Paint.Framework
{
    public static class TypeExtension
    {
        /// <summary>
        /// The type needs a parameterless constructor and must be assignable to T. The expression
        /// is compiled again on every call.
        /// </summary>
        public static T Create<T>(this Type type)
        {
            var exp = Expression.New(type);
            return Expression.Lambda<Func<T>>(exp).Compile()();
        }

        /// <summary>
        /// Interfaces match by Name alone, so every closed form of a generic interface counts. With
        /// several matches, the ones also implemented by a base type are removed level by level.
        /// For example, if a base class implements a match closed over A and the type adds one
        /// closed over B, the result is B.
        /// </summary>
        public static bool TryGetInterfaceGenericType(this Type type, Type interfaceType, out Type genericType)
        {
            var interfaces = type.GetInterfaces()
                .Where(i => i.Name.Equals(interfaceType.Name))
                .ToList();
            if (!interfaces.Any())
            {
                genericType = null;
                return false;
            }

            if (interfaces.Count == 1)
            {
                // A non-generic match gives a null genericType while the method still returns
                // true.
                genericType = interfaces.First().GenericTypeArguments.FirstOrDefault();
                return true;
            }

            Type baseType = type.BaseType;
            while (baseType != null)
            {
                foreach (var baseInterface in baseType.GetInterfaces().Where(i => i.Name.Equals(interfaceType.Name)).ToList())
                {
                    interfaces.Remove(baseInterface);
                }

                // The walk stops once at most one match remains. If none remain, or several are
                // left after the root, the method returns false.
                if (interfaces.Count <= 1)
                {
                    break;
                }

                baseType = baseType.BaseType;
            }

            if (interfaces.Count == 1)
            {
                genericType = interfaces.First().GenericTypeArguments.FirstOrDefault();
                return true;
            }

            genericType = null;
            return false;
        }

        public static bool TryGetSaveInfoType(this Type type, Type interfaceType, out Type saveInfoType)
        {
            // Types not assignable to ISavable are rejected before any interface search.
            if (!typeof(ISavable).IsAssignableFrom(type))
            {
                saveInfoType = null;
                return false;
            }

            return type.TryGetInterfaceGenericType(interfaceType, out saveInfoType);
        }
    }
}
