/*
 * Class attribute, repeatable on one class, that pairs a name with a target type; Name and
 * TargetType are fixed at construction, while Description is optional.
 */
using System;

namespace Sytazo.Storage
{
    /// <summary>
    /// Document节点构造器属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class SaveInfoExtensionAttribute : Attribute
    {
        public SaveInfoExtensionAttribute(string name, Type targetType)
        {
            Name = name;
            TargetType = targetType;
        }

        public string Name { get; }

        public string Description { get; set; }

        public Type TargetType { get; }
    }
}
