/*
 * Computes the caret's bounds in a vertically laid out paragraph, where lines stack along X and
 * characters run along Y. It finds the caret's line, takes X from the heights of the lines after
 * it, and takes Y from the line's indent.
 */
#nullable enable

using System.Linq;
using System.Windows;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Utils;

namespace Sytazo.Windows.TextEditorPlus.Render
{
    internal class VerticalParagraph : VerticalParagraphBase
    {
        internal VerticalParagraph(CharsManager charsManager, PropertyManager propertyManager, ParagraphNode paragraphNode, ITextGeometryRender textGeometryRender) : base(charsManager, propertyManager, paragraphNode, textGeometryRender)
        {
        }
        
        internal override Rect GetRunBoundsByCaretOffset(CaretOffset caretOffset)
        {
            // This offset is relative to the paragraph and is made relative to the line further
            // down.
            var offset = caretOffset.Offset - ParagraphNode.StartOffset;
            var lineRenderData = GetLineRenderDataByCaretOffset(caretOffset);
            var lineIndex = GetLineIndex(lineRenderData);
            // The indent is added to Y because the text runs vertically.
            var xOffset = lineIndex == 0 ? ParagraphTextBeforeData.FirstLineTextIndent : ParagraphTextBeforeData.NotFirstLineTextIndent;
            var yOffset = xOffset;
            if (lineRenderData.CharVisuals.Count > 0)
            {
                var charVisual = lineRenderData.CharVisuals[0];
                var bounds = charVisual.Bounds;
                yOffset += charVisual.ActualDirection == FlowDirection.LeftToRight
                    ? bounds.Top
                    : bounds.Bottom;
            }
            else
            {
                yOffset += Lines[lineIndex].DefaultRunBounds.Y;

            }

            var offsetX = LineRenderData.Skip(lineIndex + 1).Sum(x => x.Height);
            // 段首处的特殊处理.
            if (caretOffset.IsAtParagraphStart)
            {
                var bounds = Lines[lineIndex].DefaultRunBounds;
                return new Rect(bounds.X + offsetX, yOffset, bounds.Width, bounds.Height);
            }

            // 行首处的特殊处理, 行首应该只包含换行程序生成的空格(如果有英文字符空格是被识别成英文单词一部分的), 这里直接返回空位置.
            if (caretOffset.IsAtLineStart)
            {
                var bounds = Lines[lineIndex].DefaultRunBounds;
                return new Rect(bounds.X + offsetX, yOffset, bounds.Width, bounds.Height);
            }

            // Offset 12 on a line that starts at paragraph offset 10 picks CharVisuals index 2.
            var index = offset - Lines[lineIndex].LineProperty.ParagraphOffset;
            // Shifts the character's box by the X of the lines after it and by the line indent.
            return lineRenderData.CharVisuals[index].Bounds.OffsetRect(offsetX, xOffset);
        }
    }
}
