namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// 术语线段
    /// </summary>
    public interface ISegment
    {
        /// <summary>
        /// 开始的偏移位置
        /// </summary>
        int StartOffset { get; }

        /// <summary>
        /// 段落范围内的字符个数
        /// </summary>
        int Length { get; }

        /// <summary>
        /// 明确的结束的偏移位置
        /// 是 [StartOffset,EndOffset) 这种开区间
        /// 不包含 EndOffset
        /// </summary>
        int EndOffset { get; }

        /// <summary>
        /// 带上环绕文本的开始偏移位置
        /// </summary>
        int FrontOffset { get; }

        /// <summary>
        /// 带上环绕文本的结束的偏移位置
        /// </summary>
        int BehindOffset { get; }
    }
}
