using System;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Marked Serializable, so renumbering members changes what existing serialized values mean.
    /// </summary>
    [Serializable]
    public enum CancelReason
    {
        /// <summary>
        /// 一般操作
        /// </summary>
        NormalOperate = 0,

        /// <summary>
        /// 产生了冲突
        /// </summary>
        Conflict = 1,
    }
}
