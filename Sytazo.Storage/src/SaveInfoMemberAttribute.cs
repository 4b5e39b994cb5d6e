/*
 * Property attribute giving the stored name of a member and how it is read and written: default
 * value, required flag, alternative names, fallback array handling and delta support.
 */
using System;


namespace Sytazo.Storage
{
    /// <summary>
    /// DocumentNode属性构造器属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SaveInfoMemberAttribute : Attribute
    {
        public SaveInfoMemberAttribute(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Settable, unlike SaveInfoContractAttribute.Name, so the name can be changed after
        /// construction.
        /// </summary>
        public string Name { get; set; }

        public bool IsRuntime { get; set; }

        /// <summary>
        /// Typed as object, so a constant of the property's type, or null, can be given.
        /// </summary>
        public object DefaultValue { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// 是否需要
        /// </summary>
        public bool IsRequired { get; set; }

        /// <summary>
        /// 该Document节点别名。
        /// </summary>
        public string[] Aliases { get; set; }

        /// <summary>
        /// 该数组属性是否是降级的数组属性，默认是false。
        /// </summary>
        public bool IsFallbackArray { get; set; }

        /// <summary>
        /// 是否支持Delta储存，默认支持
        /// </summary>
        public bool IsDeltaSupported { get; set; } = true;

    }
}
