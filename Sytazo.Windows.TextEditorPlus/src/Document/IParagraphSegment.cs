namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// A paragraph's delimiter, 1 char or 2 for \r\n, is counted by DelimiterLength and not by
    /// TotalLength.
    /// </summary>
    internal interface IParagraphSegment : ISegment
    {
        /// <summary>
        /// 是否已经被删除
        /// </summary>
        bool IsDeleted { get; }

        /// <summary>
        /// 术语范围内的字符个数，不包括分割符
        /// 如果没有超过一次 Separator，则和 Length 的取值一致
        /// </summary>
        int TotalLength { get; }

        /// <summary>
        /// 分割符长度，一般情况下是 1，也有可能为 2 个 /r/n
        /// </summary>
        int DelimiterLength { get; }

        /// <summary>
        /// 段落号，从 0 开始
        /// </summary>
        int ParagraphNumber { get; }
    }
}
