/*
 * String extensions that tag data keys with a fixed prefix to mark them as resource, extension or
 * exclude keys, and that test keys for those tags. The serializer uses the resource and exclude
 * tests to decide which entries to rewrite or skip.
 */
using System;
using Sytazo.Windows.Annotations;

namespace Sytazo.Paint
{
    /// <summary>
    /// 提供 Resource/Extension/Exclude 数据键的扩展方法
    /// </summary>
    public static class DataKeyManager
    {
        private const string ResourcePrefix = "Res_";
        private const string ExtensionPrefix = "Extension_";
        private const string ExcludePrefix = "Exclude_";

        /// <summary>
        /// A null key throws ArgumentNullException. Any other key comes back with the prefix added,
        /// so "Image" becomes "Res_Image".
        /// </summary>
        public static string ToResourceKey([NotNull]this string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            return ResourcePrefix + key;
        }

        public static string ToExtensionKey([NotNull]this string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            return ExtensionPrefix + key;
        }

        public static string ToExcludeKey([NotNull]this string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            return ExcludePrefix + key;
        }

        /// <summary>
        /// A null key gives false. The prefix may appear anywhere in the key, not only at its
        /// start, so "MyRes_Id" also counts as a resource key.
        /// </summary>
        public static bool IsResourceKey(this string key)
        {
            var isReady = key != null;
            return isReady && key.Contains(ResourcePrefix);
        }

        public static bool IsExtensionKey(this string key)
        {
            return key != null && key.Contains(ExtensionPrefix);
        }

        public static bool IsExcludeKey(this string key)
        {
            return key != null && key.Contains(ExcludePrefix);
        }
    }
}
