namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// 段落文本的常量
    /// </summary>
    public static class TextParagraph
    {
        /// <summary>
        /// 空文本的占位字符，零宽空格，只为空文本保留一个字符属性的位置
        /// </summary>
        public const char NullTextChar = '\u200B';
    }
}
