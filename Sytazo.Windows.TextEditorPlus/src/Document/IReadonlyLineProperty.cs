namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// 只读行属性
    /// </summary>
    public interface IReadonlyLineProperty
    {
        /// <summary>
        /// 段落文本的偏移量
        /// </summary>
        int ParagraphOffset { get; }

        /// <summary>
        /// 文本长度
        /// </summary>
        int Length { get; }
    }
}
