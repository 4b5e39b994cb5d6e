/*
 * Marker attribute for properties that carries no settings or data.
 */
using System;

namespace Sytazo.Storage
{
    /// <summary>
    /// 构造复杂容器
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ComplexSaveInfoAttribute : Attribute
    {
        public ComplexSaveInfoAttribute()
        {
        }
    }
}
