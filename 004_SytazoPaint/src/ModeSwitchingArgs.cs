using Sytazo.Core;
using Sytazo.Diagnostics.Contracts;

namespace Sytazo.Paint
{
    /// <summary>
    /// 表示模式切换时的参数。
    /// </summary>
    public sealed class ModeSwitchingArgs
    {
        /// <summary>
        /// 获取一个值，该值表示源模式。
        /// </summary>
        public Mode SourceMode { get; internal set; }

        /// <summary>
        /// 获取一个值，该值表示目标模式。
        /// </summary>
        public Mode TargetMode { get; internal set; }

        /// <summary>
        /// 获取或设置一个值，该值表示是否禁止在切换前取消选中源模式当前选中的元素。
        /// </summary>
        public bool SuppressSourceModeUnselect { get; set; }
    }
}
