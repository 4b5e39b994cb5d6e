/*
 * Property attribute describing where a storage member is found: a file name or name pattern, a
 * path and a file type.
 */
using System;

namespace Sytazo.Storage
{
    /// <summary>
    /// 存储信息属性构造器属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class StorageInfoMemberAttribute : Attribute
    {
        public StorageInfoMemberAttribute()
        {
        }

        public string Name { get; set; }

        public string NameRegex { get; set; }

        public string Path { get; set; }

        public StorageFileType Type { get; set; }

        /// <summary>
        /// Required by default, unlike the boolean flags on the other member attributes.
        /// </summary>
        public bool IsRequired { get; set; } = true;
    }
}
