/*
 * Holds the source and target Mode of a switch. Only code in the same assembly can set them.
 */
namespace Sytazo.Paint
{
    public sealed class ModeSwitchedArgs
    {
        /// <summary>
        /// 获取在点绘状态切换之后，变化之前点绘状态。
        /// </summary>
        public Mode SourceMode { get; internal set; }

        /// <summary>
        /// 获取在点绘状态切换之后，变化之后的点绘状态。
        /// </summary>
        public Mode TargetMode { get; internal set; }

        public ModeSwitchedArgs()
        {
        }
    }
}
