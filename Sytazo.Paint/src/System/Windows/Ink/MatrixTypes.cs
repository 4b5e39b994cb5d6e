using System;

namespace System.Windows.Ink
{
    /// <summary>
    /// 变换类型
    /// </summary>
    [Flags]
    internal enum MatrixTypes
    {
        /// <summary>
        /// 未做过任何变换
        /// </summary>
        TRANSFORM_IS_IDENTITY = 0,

        /// <summary>
        /// 只经过了偏移
        /// </summary>
        TRANSFORM_IS_TRANSLATION = 1,

        /// <summary>
        /// 经过了缩放
        /// </summary>
        TRANSFORM_IS_SCALING = 2,

        /// <summary>
        /// 未知的变换
        /// </summary>
        TRANSFORM_IS_UNKNOWN = 4,
    }
}
