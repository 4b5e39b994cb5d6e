/*
 * Snapshot of a member's StorageInfoMemberAttribute settings. Without the attribute, the name is
 * the member name with "StorageInfo" removed, Path and NameRegex are empty, and IsRequired is
 * true.
 */
using System;
using System.Reflection;

namespace Sytazo.Storage
{
    internal class StorageModelMemberCache
    {
        public string Name { get;}
        public string Path { get; }
        public string NameRegex { get; }
        public bool IsRequired { get; }
        public StorageModelMemberCache(MemberInfo source)
        {
            var info = source.GetCustomAttribute<StorageInfoMemberAttribute>(false);

            Name = info?.Name ?? source.Name.Replace("StorageInfo", string.Empty);
            Path = info?.Path ?? string.Empty;
            NameRegex = info?.NameRegex ?? string.Empty;
            IsRequired = info?.IsRequired ?? true;
        }

        #region Overrides

        /// <summary>
        /// Lets a cache pool's identity factory create entries from a MemberInfo key.
        /// </summary>
        public static implicit operator StorageModelMemberCache(MemberInfo source)
        {
            return new StorageModelMemberCache(source);
        }

        #endregion
    }
}
