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

        #endregion Public Methods
    }
}
