using System;

namespace Sytazo.Storage
{
    /// <summary>
    /// 对Type类型的扩展
    /// </summary>
    public static class TypeExtension
    {
        #region Public Methods

        /// <summary>
        /// 返回是不是可空类型
        /// </summary>
        public static bool IsNullable(this Type type)
        {
            return type.Name == typeof(Nullable<>).Name;
        }

        /// <summary>
        /// True for an empty collection, false for a non-empty one, null for a value that is not a
        /// collection.
        /// </summary>
        internal static bool? IsEmptyArray(this object value)
        {
            return value is System.Collections.ICollection collection ? collection.Count == 0 : (bool?)null;
        }

        #endregion Public Methods
    }
}
