using System;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 操作同步事件参数
    /// </summary>
    public class OperationSynchronousEventArgs : EventArgs
    {
        /// <summary>
        /// 墨迹所在板子
        /// </summary>
        public Slide AttachedSlide { get; set; }

        /// <summary>
        /// 接受同步数据给App层
        /// </summary>
        [Obsolete("耦合EasiNet业务")]
        public Action<object> LocalOperation { get; set; }
    }
}
