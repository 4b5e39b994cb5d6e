namespace Sytazo.Paint
{
    /// <summary>
    /// 核算绘制优先等级
    /// </summary>
    public enum ElementThumbnailLevel
    {
        /// <summary>
        /// 根据动画状态来设置，匹配为“无缩略图”，否则为“实时”
        /// </summary>
        Dynamic,
        /// <summary>
        /// 始终实时演算
        /// </summary>
        AnyTime,
        /// <summary>
        /// 仅在图形移动或旋转时实时演算
        /// </summary>
        MovingAndRotating,
        /// <summary>
        /// 仅在图形移动或缩放时实时演算
        /// </summary>
        MovingAndScale,
        /// <summary>
        /// 仅在图形移动时实时演算
        /// </summary>
        MovingOnly,
        /// <summary>
        /// 仅在动画进入播放状态实时演算
        /// </summary>
        PerformanceOnly,
        /// <summary>
        /// 从不进行实时渲染
        /// </summary>
        Never
    }
}
