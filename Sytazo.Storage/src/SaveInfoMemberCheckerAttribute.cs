using System;

namespace Sytazo.Storage
{
    /// <summary>
    /// Each subclass chooses which value types it handles and what replaces an out-of-range value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public abstract class SaveInfoMemberCheckerAttribute : Attribute
    {
        /// <summary>
        /// 检查值是否有效
        /// </summary>
        /// <param name="value"></param>
        /// <returns>有效则返回 <paramref name="value"/>，无效则返回有效值。</returns>
        public abstract object Check(object value);
    }
}
