namespace Sytazo.Paint.Framework.Animations
{
    /// <summary>
    /// Whether the animation runs on the whole object or on each paragraph.
    /// </summary>
    public enum AnimationSequence
    {
        /// <summary>
        /// 整体做动画效果
        /// </summary>
        AsOneObject,
        /// <summary>
        /// 段落做操作（开始一段，结束一段）（占位符）
        /// </summary>
        ByParagraph
    }
}
