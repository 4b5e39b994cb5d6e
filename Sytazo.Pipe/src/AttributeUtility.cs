/*
 * Generic helpers that check for and fetch attributes of type T on an object's runtime type, on a
 * Type or on a property, passing T to reflection's IsDefined and GetCustomAttributes. The object
 * overloads call GetType on the instance, so a null object throws NullReferenceException.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Sytazo.Pipe
{
    public static class AttributeUtility<T> where T : Attribute
    {
        public static bool IsDefined(object obj, bool inherit = false)
        {
            return IsDefined(obj.GetType(), inherit);
        }

        public static bool IsDefined(Type type, bool inherit = false)
        {
            return type.IsDefined(typeof(T), inherit);
        }

        public static bool IsDefined(PropertyInfo property, bool inherit = false)
        {
            return property.IsDefined(typeof(T), inherit);
        }

        public static T GetFirstCustomAttribute(object obj, bool inherit = false)
        {
            return GetFirstCustomAttribute(obj.GetType(), inherit);
        }

        public static T GetFirstCustomAttribute(Type type, bool inherit = false)
        {
            var ret = GetCustomAttributes(type, inherit);
            // Returns null when no attribute of type T is present, because T is an attribute
            // class.
            return ret.Any() ? ret.First() : default (T);
        }

        public static T GetFirstCustomAttribute(PropertyInfo property, bool inherit = false)
        {
            var ret = GetCustomAttributes(property, inherit);
            return ret.Any() ? ret.First() : default (T);
        }

        /// <summary>
        /// The cast relies on reflection returning an array typed as T[] when T is the filter type.
        /// </summary>
        public static T[] GetCustomAttributes(Type type, bool inherit = false)
        {
            // ReSharper disable once CoVariantArrayConversion
            return (T[]) type.GetCustomAttributes(typeof (T), inherit);
        }

        public static T[] GetCustomAttributes(PropertyInfo property, bool inherit = false)
        {
            // ReSharper disable once CoVariantArrayConversion
            return (T[]) property.GetCustomAttributes(typeof (T), inherit);
        }
    }
}
