namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// 文档选中接口
    /// 如果 ISegment 能转换到一定程度且是有意义的情况，则必须说实现接口 ISelection
    /// </summary>
    public interface ISelection
    {
        /// <summary>
        /// 选中文本的起始位置，不可变，改变选中的长度由 SelectionLength 指定。
        /// 要求一定是不接受 null 的情况
        /// 并且与 <see cref="EndOffset"/> 共同构构成选区。
        /// </summary>
        CaretOffset StartOffset { get; set; }

        /// <summary>
        /// 选中有效文本的字符长度，包括换行符， ! 改变这里会自动修改 EndOffset
        /// </summary>
        int Length { get; }

        /// <summary>
        /// 是否为空
        /// </summary>
        bool IsEmpty { get; }

        /// <summary>
        /// 选区的结束位置，与 <see cref="StartOffset"/> 共同构成选区。
        /// </summary>
        /// <remarks>在实现中，可以将 EndOffset 设为可变的。</remarks>
        CaretOffset EndOffset { get; set; }

        /// <summary>
        /// 取 StartOffset 和 EndOffset 之间较小的那一个
        /// 要求一定是不接受 null 的情况
        /// </summary>
        CaretOffset FrontOffset { get; }

        /// <summary>
        /// 取 StartOffset 和 EndOffset 之间较大的那一个
        /// 要求一定是不接受 null 的情况
        /// </summary>
        CaretOffset BehindOffset { get; }

        /// <summary>
        /// 转换成结构体
        /// </summary>
        /// <returns>结构体</returns>
        ISegment ToSegment();
    }
}
