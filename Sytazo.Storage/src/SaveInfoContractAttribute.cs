/*
 * Class attribute that marks a type as a save info and gives the name it is registered under;
 * SaveInfoManager.TryRegisterType skips types whose Name is null or empty. Overwrite decides
 * whether registering an existing name replaces the creator already there or leaves it in place.
 */
using System;

namespace Sytazo.Storage
{
    /// <summary>
    /// Document节点构造器属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SaveInfoContractAttribute : Attribute
    {
        public SaveInfoContractAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public string Description { get; set; }

        public string UniqueIdentifyMemberName { get; set; }

        public bool Overwrite { get; set; }

        /// <summary>
        /// 存储的文件类型。
        /// </summary>
        public SaveInfoType SaveInfoType { get; set; }

        /// <summary>
        /// // 备用SaveInfoTye, 当attribute.SaveInfoType无法反序列化为对应的SaveInfoType时，或者该SaveInfo其实是attribute.FallbackSaveInfoType时,需要设置为正确的SaveInfoType
        /// </summary>
        public Type FallbackSaveInfoType { get; set; }

        /// <summary>
        /// 是否是备用SaveInfo
        /// </summary>
        public bool IsFallbackElement { get; set; }

        /// <summary>
        /// Defaults to true, unlike the other flags on this attribute, which start false.
        /// </summary>
        public bool IsSubPropertyDeltaSaveEnabled { get; set; } = true;


        public string FriendlyName { get; set; } = string.Empty;
    }
}
