/*
 * Holds one paragraph's lengths, while ParagraphTree writes its Tree, Index, StartOffset and
 * IsDeleted each time it recomputes. Length subtracts DelimiterLength from TotalLength, so
 * StartOffset 10, TotalLength 6 and DelimiterLength 2 give Length 4 and EndOffset 14.
 */
namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// 段落节点，记录段落的长度，偏移和段落号由所在的 <see cref="ParagraphTree"/> 维护
    /// TotalLength 包括段落分隔符，Length 不包括
    /// </summary>
    public class ParagraphNode : IParagraphSegment
    {
        internal ParagraphTree Tree { get; set; }

        /// <summary>
        /// 在树中的索引，从 0 开始
        /// </summary>
        internal int Index { get; set; }

        public int StartOffset { get; internal set; }

        public int Length => TotalLength - DelimiterLength;

        public int EndOffset => StartOffset + Length;

        public int FrontOffset => StartOffset;

        public int BehindOffset => EndOffset;

        public bool IsDeleted { get; internal set; }

        public int TotalLength { get; internal set; }

        public int DelimiterLength { get; internal set; }

        /// <summary>
        /// 段落号，从 1 开始
        /// </summary>
        public int ParagraphNumber => Index + 1;

        /// <summary>
        /// Null for a deleted or detached node, and at either end because GetNodeAt bounds-checks
        /// the index.
        /// </summary>
        public ParagraphNode NextNode => IsDeleted || Tree == null ? null : Tree.GetNodeAt(Index + 1);

        public ParagraphNode PreviousNode => IsDeleted || Tree == null ? null : Tree.GetNodeAt(Index - 1);

        /// <summary>
        /// 清空段落的长度数据
        /// </summary>
        internal void ResetNode()
        {
            // Later nodes' StartOffset values stay as they were until the tree recomputes from
            // this node.
            TotalLength = 0;
            DelimiterLength = 0;
        }

        public override string ToString()
        {
            return $"Paragraph {ParagraphNumber} Start={StartOffset} Length={Length} TotalLength={TotalLength}";
        }
    }
}
