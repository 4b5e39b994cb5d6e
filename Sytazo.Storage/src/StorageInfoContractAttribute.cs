/*
 * Marker attribute for classes holding storage info; it carries no settings, and StorageModel
 * carries it.
 */
using System;

namespace Sytazo.Storage
{
    /// <summary>
    /// 存储信息构造器属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class StorageInfoContractAttribute : Attribute
    {
        public StorageInfoContractAttribute()
        {
        }
    }
}
