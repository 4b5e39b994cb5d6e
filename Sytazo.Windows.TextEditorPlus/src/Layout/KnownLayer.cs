namespace Sytazo.Windows.TextEditorPlus.Layout
{
    /// <summary>
    /// 记录已知的图层信息
    /// </summary>
    public enum KnownLayer
    {
        /// <summary>
        /// 文本图层，用来展示文本内容
        /// </summary>
        Text,

        /// <summary>
        /// 扩展符号图层
        /// </summary>
        Extensional,

        /// <summary>
        /// 文本标注图层
        /// </summary>
        Marker,

        /// <summary>
        /// 选区图层
        /// </summary>
        Selection,

        /// <summary>
        /// 插入符图层
        /// </summary>
        Caret,

        /// <summary>
        /// 提示信息图层
        /// </summary>
        Tips
    }
}
