/*
 * Resolves per-property storage metadata through two CachePool instances keyed by the member, one
 * holding SaveInfoPropertyCache entries and one holding StorageModelMemberCache entries. Each
 * getter indexes the matching pool. The identity factories x => x rely on the implicit conversions
 * defined on those cache classes, which build an entry from the member when it is looked up.
 */
using System.Reflection;
using Sytazo.Cache;

namespace Sytazo.Storage
{
    public static class PropertyInfoExtensions
    {
        private static readonly CachePool<PropertyInfo, SaveInfoPropertyCache> SaveInfoCache = new CachePool<PropertyInfo, SaveInfoPropertyCache>(x => x, true);

        /// <summary>
        /// The lambda returns the MemberInfo itself, and the implicit
        /// MemberInfo-to-StorageModelMemberCache conversion turns it into the cached entry.
        /// </summary>
        private static readonly CachePool<MemberInfo, StorageModelMemberCache> StorageInfoCache = new CachePool<MemberInfo, StorageModelMemberCache>(x => x, true);

        internal static SaveInfoPropertyCache GetSaveInfoMemberCache(this PropertyInfo propertyInfo)
        {
            return SaveInfoCache[propertyInfo];
        }

        public static string GetSaveInfoMemberName(this PropertyInfo propertyInfo)
        {
            return SaveInfoCache[propertyInfo].Name;
        }

        public static string GetStorageInfoMemberName(this PropertyInfo propertyInfo)
        {
            return StorageInfoCache[propertyInfo].Name;
        }

        public static string GetStorageInfoMemberPath(this PropertyInfo propertyInfo)
        {
            return StorageInfoCache[propertyInfo].Path;
        }

        public static string GetStorageInfoMemberNameRegex(this PropertyInfo propertyInfo)
        {
            return StorageInfoCache[propertyInfo].NameRegex;
        }

        /// <summary>
        /// Returns true when the property carries no StorageInfoMemberAttribute.
        /// </summary>
        public static bool GetStorageInfoMemberIsRequired(this PropertyInfo propertyInfo)
        {
            return StorageInfoCache[propertyInfo].IsRequired;
        }
    }
}
