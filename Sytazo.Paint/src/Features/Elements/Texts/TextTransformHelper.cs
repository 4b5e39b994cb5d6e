/*
 * Resizes a text element to its editor's document size plus the element's margins. AdaptContent
 * also shifts the element so its content stays anchored by vertical and paragraph alignment, while
 * AdaptContentWithOriginalLocation keeps the top-left corner fixed. Both skip an empty document
 * and resize the editor itself first. Both keep the element's current width when paragraphs mix
 * centered or right alignment with other alignments.
 */
using System.Windows;
using Sytazo.Windows.TextEditorPlus;
using Sytazo.Windows.TextEditorPlus.Document;

namespace Sytazo.Paint.Features.Elements.Texts
{
    /// <summary>
    /// 文本自适应
    /// </summary>
    public static class TextTransformHelper
    {

        /// <summary>
        /// 根据内容自适应大小
        /// 一些文字元素特性：<br />
        /// 1. 自动换行底层计算只影响行数等上层不敏感的信息，相反的，折行的换行符对控制元素的大小<br />
        /// 2. 编辑状态下，空文本将声明占位符以控制光标高度<br />
        /// 3. 编辑文字期间，文本根据折行等挤出空间可调整元素大小，合理并不需要控制自动换行时边框，具有自适应能力
        /// </summary>
        public static void AdaptContent(TextElement text)
        {
            // 文字元素应只取实际的内容部分尺寸，忽略控制元素
            var documentSize = text.TextEditor!.DocumentSize;

            // 当前文本大小
            if (documentSize.Width < 1e-5 || documentSize.Height < 1e-5)
            {
                return;
            }
            //同时更新文本编辑器大小，从而避免文字最少行为1行时，逻辑计算的文本高度大于文本编辑器高度，导致b/i/u等格式刷选中
            text.TextEditor.Width = documentSize.Width;
            text.TextEditor.Height = documentSize.Height;

            // 必须考虑文本边距
            var documentSizeWithMargin = new Size(
                documentSize.Width + text.MarginThickness.Left + text.MarginThickness.Right,
                documentSize.Height + text.MarginThickness.Top + text.MarginThickness.Bottom);

            // shift参数用于对齐，先考虑文字位置/本地坐标为左上角逻辑计算
            double shiftV = 0, shiftH = 0;
            switch (text.TextEditor.TextVerticalAlignment)
            {
                case VerticalAlignment.Center:
                    // The shift moves the top so the middle or bottom stays put: an element 100
                    // high whose content with margins is 60 moves down 20 when centered and 40
                    // when bottom-aligned, and growing text gives a negative shift.
                    shiftV = (text.Height - documentSizeWithMargin.Height) / 2;
                    break;
                case VerticalAlignment.Bottom:
                    shiftV = text.Height - documentSizeWithMargin.Height;
                    break;
            }
            // A horizontal shift applies only when every paragraph shares center or right
            // alignment; mixed centered or right paragraphs instead keep the current width with no
            // shift.
            if (text.TextEditor.ParagraphPropertiesAll(p => p.TextAlignment == TextAlignment.Center))
            {
                shiftH = (text.Width - documentSizeWithMargin.Width) / 2;
            }
            else if (text.TextEditor.ParagraphPropertiesAll(p => p.TextAlignment == TextAlignment.Right))
            {
                shiftH = text.Width - documentSizeWithMargin.Width;
            }
            else if (IsNeedSameWidth(text))
            {
                documentSizeWithMargin.Width = text.Width;
            }

            // 修正偏移后更新文本大小及位置
            text.Bounds = new Rect(
                new Point(text.Location.X + shiftH, text.Location.Y + shiftV),
                new Size(documentSizeWithMargin.Width, documentSizeWithMargin.Height)
            );
        }

        /// <summary>
        /// 右对齐文字鼠标不会抖动 鼠标固定宽 文字固定 让其大小相同 不会抖动
        /// </summary>
        public static void AdaptContentWithOriginalLocation(TextElement text)
        {
            var documentSize = text.TextEditor!.DocumentSize;
            if (documentSize.Width < 1e-5 || documentSize.Height < 1e-5)
            {
                return;
            }
            //同时更新文本编辑器大小，从而避免文字最少行为1行时，逻辑计算的文本高度大于文本编辑器高度，导致b/i/u等格式刷选中
            text.TextEditor.Width = documentSize.Width;
            text.TextEditor.Height = documentSize.Height;
            // 必须考虑文本边距
            var documentSizeWithMargin = new Size(
                     documentSize.Width + text.MarginThickness.Left + text.MarginThickness.Right,
                    documentSize.Height + text.MarginThickness.Top + text.MarginThickness.Bottom);
            if (IsNeedSameWidth(text))
            {
                documentSizeWithMargin.Width = text.Width;
            }
            // Location is kept, so only the size changes, and width follows the document unless
            // IsNeedSameWidth holds.
            text.Bounds = new Rect(
                new Point(text.Location.X, text.Location.Y),
                new Size(documentSizeWithMargin.Width, documentSizeWithMargin.Height)
                                  );
        }

        /// <summary>
        /// 用于避免混合对齐文本出现抖动
        /// 居中或右对齐与其它对齐方式混合时，转变为固定宽度解决
        /// </summary>
        private static bool IsNeedSameWidth(TextElement text)
        {
            // True when centered paragraphs sit beside non-centered ones, or right-aligned beside
            // non-right ones: one centered and one left paragraph gives true, while all-left gives
            // false.
            if (text.TextEditor!.ParagraphPropertiesAny(p => p.TextAlignment == TextAlignment.Center) &&
               text.TextEditor.ParagraphPropertiesAny(p => p.TextAlignment != TextAlignment.Center)
            )
            {
                return true;
            }

            return text.TextEditor.ParagraphPropertiesAny(p => p.TextAlignment == TextAlignment.Right)
                    && text.TextEditor.ParagraphPropertiesAny(p => p.TextAlignment != TextAlignment.Right);
        }
    }
}
