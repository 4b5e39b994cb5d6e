/*
 * Exposes hyperlink queries and requests for a single TextArea, passed in at construction. The
 * Can* checks, face reset and index lookups delegate to HyperlinkHelper. The caret lookup reads
 * the run property at an offset. The two Request methods only raise TextArea notifications and
 * change nothing in the document themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Editing;
using Sytazo.Windows.TextEditorPlus.Utils;

namespace Sytazo.Windows.TextEditorPlus
{
    public class HyperlinkOperator
    {
        readonly TextArea textArea;

        public HyperlinkOperator(TextArea textArea)
        {
            this.textArea = textArea;
        }

        /// <summary>
        /// 是否可以移除超链
        /// </summary>
        public bool CanRemoveHyperlink()
        {
            // The helper groups selected indexes by hyperlink, so the groups are flattened before
            // counting. The result is true only when at least one group holds an index. An empty
            // outer list, or groups that are all empty, gives false.
            return this.GetSelectionHyperlinkIndexs().SelectMany(x => x.ToArray()).Count() > 0;
        }

        /// <summary>
        /// 是否可以编辑超链
        /// </summary>
        public bool CanEditHyperlink()
        {
            return HyperlinkHelper.CanEditHyperlink(textArea);
        }

        /// <summary>
        /// 是否可以跳转超链
        /// </summary>
        public bool CanRaiseHyperlink()
        {
            return HyperlinkHelper.CanRaiseHyperlink(textArea);
        }

        /// <summary>
        /// 是否可以添加超链接
        /// </summary>
        public bool CanAddHyperlink()
        {
            return HyperlinkHelper.CanAddHyperlink(textArea);
        }

        /// <summary>
        /// 重置选区中超链接的样式
        /// </summary>
        public void ResetHyperlinkFace()
        {
            HyperlinkHelper.ResetHyperlinkFace(this.textArea);
        }

        /// <summary>
        /// 获取这些Index是分别属于两条超链，还是为了一条超链
        /// </summary>
        public List<List<int>> GetSelectionHyperlinkIndexs()
        {
            return HyperlinkHelper.GetSelectionHyperlinkIndexes(textArea);
        }

        /// <summary>
        /// 获取超链的Index
        /// </summary>
        public List<int> GetHyperlinkIndexsByCaretOffset(CaretOffset caretOffset)
        {
            return HyperlinkHelper.GetHyperlinkIndexesByCaretOffset(textArea.DocumentManager, caretOffset);
        }

        /// <summary>
        /// 获取CaretOffset所涉及的超链
        /// </summary>
        public string GetHyperlinkByCaretOffset(CaretOffset caretOffset)
        {
            // The run property at the caret's document offset carries the hyperlink text, so the
            // link is read straight from it. No range lookup is needed for this.
            var runProperty = textArea.DocumentManager.PropertyManager.GetRunProperty(caretOffset.Offset);
            return runProperty.Hyperlink;
        }

        /// <summary>
        /// 通过UI发起添加超链请求
        /// </summary>
        public void RequestAddHyperlink()
        {
            // This only notifies listeners through TextArea.OnHyperlinkAdded. Whoever handles that
            // notification is responsible for collecting the link and inserting it.
            textArea.OnHyperlinkAdded();
        }



        /// <summary>
        /// 通过UI发起修改超链请求
        /// </summary>
        public void ReqeustEditHyperlink()
        {
            // As with the add request, editing is left to the handler of
            // TextArea.OnHyperlinkEdited.
            textArea.OnHyperlinkEdited();
        }
    }
}
