/*
 * Reflection helpers that look up custom attributes of type T on an object's runtime type, a Type
 * or a PropertyInfo. The object overloads forward to the Type overloads through GetType, so a null
 * object throws. The GetFirst overloads read the whole array and return its first entry.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Briviro
{
    static class AttributeUtility<T> where T:Attribute
    {
        public static bool IsDefined(object obj,bool inherit = false)
        {
            // The inherit argument is passed through to the type overload.
            return IsDefined(obj.GetType(),inherit);
        }

        public static bool IsDefined(Type type,bool inherit=false)
        {
            return type.IsDefined(typeof (T),inherit);
        }

        public static bool IsDefined(PropertyInfo property,bool inherit=false)
        {
            return property.IsDefined(typeof (T),inherit);
        }

        public static T GetFirstCustomAttribute(object obj, bool inherit = false)
        {
            // The inherit argument is passed through here as well.
            return GetFirstCustomAttribute(obj.GetType(), inherit);
        }

        public static T GetFirstCustomAttribute(Type type, bool inherit = false)
        {
            // Returns null when no attribute of type T is present, since T is a reference type;
            // callers such as SignUtility test for that.
            T[] attributes = GetCustomAttributes(type, inherit);
            if (attributes.Any()) return attributes.First();
            return default(T);
        }

        public static T GetFirstCustomAttribute(PropertyInfo property, bool inherit = false)
        {
            T[] attributes = GetCustomAttributes(property, inherit);
            if (attributes.Any()) return attributes.First();
            return default(T);
        }

        public static T[] GetCustomAttributes(Type type, bool inherit = false)
        {
            // The runtime returns an array typed as the requested attribute, which is what lets
            // this cast from object[] succeed.
            return (T[]) type.GetCustomAttributes(typeof (T), inherit);
        }

        public static T[] GetCustomAttributes(PropertyInfo property, bool inherit = false)
        {
            return (T[])property.GetCustomAttributes(typeof(T),inherit);
        }
    }
}
