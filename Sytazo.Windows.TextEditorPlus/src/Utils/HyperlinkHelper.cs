/*
 * Answers hyperlink command queries for a TextArea by collecting the character indices that
 * hyperlinks cover. GetSelectionHyperlinkIndexes is the shared base. With an empty selection it
 * finds the link around the caret through GetHyperlinkIndexesByCaretOffset; otherwise it splits
 * the selected characters into runs of the same link. The Can* checks first test a document
 * feature, then count those runs or their indices.
 */
using System.Collections.Generic;
using System.Linq;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Editing;
using Sytazo.Windows.TextEditorPlus.Extensions;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
    /// <summary>
    /// 提供了各种对超链接操作的静态方法。
    /// </summary>
    public static class HyperlinkHelper
    {
        /// <summary>
        /// 查询是否可以移除超链接。
        /// </summary>
        /// <param name="textArea"></param>
        /// <returns></returns>
        public static bool CanRemoveHyperlink(TextArea textArea)
        {
            return GetSelectionHyperlinkIndexes(textArea).Any(); // 光标只能出现在一个超链接里，无须检测其他情况
        }

        /// <summary>
        /// 查询是否可以修改超链接
        /// </summary>
        /// <param name="textArea"></param>
        /// <returns></returns>
        public static bool CanEditHyperlink(TextArea textArea)
        {
            // Editing and adding are both gated on ChangeHyperlinkReadOnlyFeature, while following
            // a link uses HyperlinkReadOnlyFeature.
            if (textArea.DocumentManager.CurrentFeature.HasFeature(Features.ChangeHyperlinkReadOnlyFeature))
            {
                // Every returned run is non-empty, so this count is above zero exactly when at
                // least one hyperlinked character is found.
                var count = GetSelectionHyperlinkIndexes(textArea).SelectMany(x => x.ToArray()).Count();
                return count > 0;
            }
            return false;
        }

        /// <summary>
        /// 查询是否可以跳转到超链接
        /// </summary>
        /// <param name="textArea"></param>
        /// <returns></returns>
        public static bool CanRaiseHyperlink(TextArea textArea)
        {
            if (textArea.DocumentManager.CurrentFeature.HasFeature(Features.HyperlinkReadOnlyFeature))
            {
                // 光标只能出现在一个超链接里
                var count = GetSelectionHyperlinkIndexes(textArea).Count(x => x.Any());
                // A selection spanning two different links, or one link broken by plain text,
                // gives two runs and cannot be followed.
                return count == 1;
            }
            return false;
        }

        /// <summary>
        /// 查询是否可以添加超链接
        /// </summary>
        /// <param name="textArea"></param>
        /// <returns></returns>
        public static bool CanAddHyperlink(TextArea textArea)
        {
            if (textArea.DocumentManager.CurrentFeature.HasFeature(Features.ChangeHyperlinkReadOnlyFeature))
            {
                var count = GetSelectionHyperlinkIndexes(textArea).SelectMany(x => x.ToArray()).Count();
                var allExtensionalChars = IsAllExtensionalChars(textArea.DocumentManager);
                // Adding needs a non-empty selection that has no hyperlinked character and at
                // least one character that is not an ExtensionalChar.
                return !textArea.DocumentManager.Selection.IsEmpty && count == 0 && !allExtensionalChars;
            }
            return false;
        }

        /// <summary>
        /// 查询选中的字符是否全为扩展字符，当选区为空时（没选中任何字符）也返回false
        /// </summary>
        /// <param name="documentManager">需要处理的<see cref="DocumentManager"/></param>
        /// <returns>如果选区内存在非扩展字符，返回false；否则返回true</returns>
        public static bool IsAllExtensionalChars(DocumentManager documentManager)
        {
            var selection = documentManager.Selection;
            if (selection.IsEmpty)
            {
                return false;
            }
            // Selection offsets become character indices by adding one at both ends. Example:
            // FrontOffset 2 and BehindOffset 5 check indices 3, 4 and 5.
            var i = selection.FrontOffset.Offset + 1;
            var end = selection.BehindOffset.Offset + 1;
            // The loop stops at the first ordinary character, so reaching end means every index in
            // the range was an ExtensionalChar.
            for (; i < end; ++i)
            {
                if (!IsExtensionalChar(documentManager.CharsManager, i))
                {
                    break;
                }
            }
            // 选区内全都是扩展字符
            if (!selection.IsEmpty && i == end)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 当失去焦点后，若超链接还处于点击态，那么失去焦点重置超链接的字体样式
        /// </summary>
        public static void ResetHyperlinkFace(TextArea textArea)
        {
            var isChanged = false;
            foreach (var runProperty in textArea.DocumentManager.PropertyManager.GetAllRunProperties())
            {
                // Any run with a hyperlink counts as a change, even if its hit state was already
                // off, so a document containing links is always redrawn.
                if (runProperty.Hyperlink != null)
                {
                    isChanged = true;
                    runProperty.IsHyperlinkHit = false;
                }
            }
            if (isChanged)
            {
                textArea.RenderManager.Redraw();
            }
        }

        internal static List<List<int>> GetSelectionHyperlinkIndexes(TextArea textArea)
        {
            var allResults = new List<List<int>>();
            // With no selection, the result holds at most one run: the link around the caret.
            if (textArea.DocumentManager.Selection.IsEmpty)
            {
                var textResult = GetHyperlinkIndexesByCaretOffset(textArea.DocumentManager, textArea.DocumentManager.CaretInfo.CurrentCaretOffset);
                if (textResult.Any())
                {
                    allResults.Add(textResult);
                }
                return allResults;
            }
            var start = textArea.DocumentManager.Selection.FrontOffset.Offset + 1;
            var end = textArea.DocumentManager.Selection.BehindOffset.Offset + 1;
            string previewHyperlink = null;
            var temp = new List<int>();
            for (var i = start; i < end; i++)
            {
                var currentRunProperty = textArea.DocumentManager.PropertyManager.GetRunProperty(i);
                var currentHyperlink = currentRunProperty.Hyperlink;
                // A run ends at plain text or where the link string changes. Example: links A, A,
                // none, B, B, A give runs of two, two and one indices.
                if (currentHyperlink == null || !currentHyperlink.Equals(previewHyperlink))
                {
                    if (temp.Any())
                    {
                        allResults.Add(temp);
                        temp = new List<int>();
                    }
                }
                if (currentHyperlink != null)
                {
                    temp.Add(i);
                }
                previewHyperlink = currentHyperlink;
            }
            if (temp.Any())
            {
                allResults.Add(temp);
            }
            return allResults;
        }

        internal static List<int> GetHyperlinkIndexesByCaretOffset(DocumentManager documentManager, CaretOffset caretOffset)
        {
            var propIndexs = new List<int>();
            string lastHyperlink = null;
            // The forward scan fixes lastHyperlink. If that scan finds no linked ordinary
            // character, the backward scan is skipped and the result is empty, even when a link
            // ends right before the caret.
            GetFromNext();
            if (!propIndexs.Any())
            {
                return propIndexs;
            }
            GetFromPrevious();
            return propIndexs;

            void GetFromNext()
            {
                for (var i = caretOffset.Offset; i < documentManager.PropertyManager.RunPropertiesCount; i++)
                {
                    var hyperlink = documentManager.PropertyManager.GetRunProperty(i).Hyperlink;
                    // A character with no link, or with a link unequal to the one already found,
                    // ends the scan. ExtensionalChar entries inside a link are passed over but not
                    // recorded.
                    if (hyperlink == null || (lastHyperlink != null && !Converter.AreEquals(lastHyperlink, hyperlink)))
                    {
                        break;
                    }
                    if (IsExtensionalChar(documentManager.CharsManager, i))
                    {
                        continue;
                    }
                    propIndexs.Add(i);
                    lastHyperlink = hyperlink;
                }
            }

            void GetFromPrevious()
            {
                for (var i = caretOffset.Offset - 1; i >= 0; i--)
                {
                    var hyperlink = documentManager.PropertyManager.GetRunProperty(i).Hyperlink;
                    if (hyperlink == null || (lastHyperlink != null && !Converter.AreEquals(lastHyperlink, hyperlink)))
                    {
                        break;
                    }
                    if (IsExtensionalChar(documentManager.CharsManager, i))
                    {
                        continue;
                    }
                    // Inserting at the front keeps the indices in ascending order.
                    propIndexs.Insert(0, i);
                    lastHyperlink = hyperlink;
                }
            }
        }

        private static bool IsExtensionalChar(CharsManager charsManager, int index)
        {
            return charsManager.GetCharAt(index) is ExtensionalChar;
        }
    }
}
