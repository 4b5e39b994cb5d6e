/*
 * Finds the rectangle of the character at a caret offset in a paragraph whose lines advance along
 * X, building on the line data and layout helpers of VerticalParagraphBase. The line holding the
 * caret gives an indent and a horizontal shift, and from these the method places either the line's
 * default run bounds or one character's bounds.
 */
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Utils;
using System.Linq;
using System.Windows;
using System.Windows.Media.TextFormatting;

namespace Sytazo.Windows.TextEditorPlus.Render
{
    class MongolianParagraph : VerticalParagraphBase
    {
        internal MongolianParagraph(CharsManager charsManager,
            PropertyManager propertyManager, ParagraphNode paragraphNode,
            ITextGeometryRender textGeometryRender)
            : base(charsManager,
            propertyManager, paragraphNode, textGeometryRender)
        {
        }


        #region  获取文字位置


        /// <summary>
        /// 根据光标内部offset获取文字所在位置
        /// </summary>
        internal override Rect GetRunBoundsByCaretOffset(CaretOffset caretOffset)
        {
            //获取当前行相对于段的offset
            int relativeOffset = caretOffset.Offset - this.ParagraphNode.StartOffset;
            LineRenderData lineRenderData = this.GetLineRenderDataByCaretOffset(caretOffset);
            int lineIndex = this.GetLineIndex(lineRenderData);
            // Only the first line (index 0) uses the first-line indent, and every later line uses
            // the other indent.
            double firstLineTextIndentHeight = lineIndex == 0 ? this.ParagraphTextBeforeData.FirstLineTextIndent : this.ParagraphTextBeforeData.NotFirstLineTextIndent;
            double actualHeight = firstLineTextIndentHeight;
            if (lineRenderData.CharVisuals.Count > 0)
            {
                ICharVisual textIndent = lineRenderData.CharVisuals[0];
                Rect textIndentBounds = textIndent.Bounds;
                // Left-to-right characters add the first character's Top and others add its
                // Bottom.
                actualHeight += textIndent.ActualDirection == FlowDirection.LeftToRight ? textIndentBounds.Top : textIndentBounds.Bottom;
            }
            else
            {
                // A line with no character visuals falls back to its default run's Y.
                actualHeight += this.Lines[lineIndex].DefaultRunBounds.Y;
            }
            double leftMove = this.LineRenderData.GetRange(0, lineIndex).Sum(x => x.Height);

            if (caretOffset.IsAtParagraphStart)
            {
                Rect lastBounds = this.Lines[lineIndex].DefaultRunBounds;
                return new Rect(lastBounds.X + leftMove, actualHeight, lastBounds.Width, lastBounds.Height);
            }

            if (caretOffset.IsAtLineStart)
            {
                Rect lastBounds = this.Lines[lineIndex].DefaultRunBounds;
                return new Rect(lastBounds.X + leftMove, actualHeight, lastBounds.Width, lastBounds.Height);
            }
            // The index is relative to the line, so a paragraph offset of 7 on a line starting at
            // paragraph offset 5 gives character visual 2.
            int index = relativeOffset - this.Lines[lineIndex].LineProperty.ParagraphOffset;
            Rect positionRect = lineRenderData.CharVisuals[index].Bounds;
            // The character's own bounds move by the line shift in X and by the indent alone in Y.
            return TextHelperInner.OffsetRect(positionRect, leftMove, firstLineTextIndentHeight);
        }

        #endregion
    }
}
