namespace Sytazo.Windows.TextEditorPlus.Layout
{
    /// <summary>
    /// 插入符状态
    /// </summary>
    public enum CaretType
    {
        /// <summary>
        /// 正常显示
        /// </summary>
        Normal,

        /// <summary>
        /// 透明的
        /// </summary>
        Transparent,

        /// <summary>
        /// 拖动悬浮
        /// </summary>
        DragOver,

        /// <summary>
        /// 编辑状态，与正常显示相同
        /// </summary>
        Editive = Normal
    }
}
