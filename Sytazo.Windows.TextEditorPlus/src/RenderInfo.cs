/*
 * Exposes read-only render data for one TextEditor. It builds a ParagraphLinesInfo for each
 * paragraph currently held by the editor's RenderManager, in the same order.
 */
using Sytazo.Windows.TextEditorPlus.Render;
using System;
using System.Collections.Generic;

namespace Sytazo.Windows.TextEditorPlus
{
    public class RenderInfo
    {
        readonly TextEditor textEditor;
        internal RenderInfo(TextEditor textEditor)
        {
            this.textEditor = textEditor;
        }

        /// <summary>
        /// 获取文档的行信息
        /// </summary>
        public List<ParagraphLinesInfo> GetDocumentParagraphLinesInfoList()
        {
            // While the document is still being built, the render paragraphs are not ready yet, so
            // the call fails instead of returning partial data.
            if (TextEditor.DocumentManager.IsDocumentBuilding) throw new InvalidOperationException("不可在文档构建过程，未渲染完成之前，获取渲染信息");
            // The list is presized to the paragraph count because exactly one entry is added per
            // render paragraph.
            var result = new List<ParagraphLinesInfo>(RenderManager.Paragraphs.Count);
            for(var i = 0; i < RenderManager.Paragraphs.Count; i++)
            {
                var p = new ParagraphLinesInfo(RenderManager.Paragraphs[i]);
                result.Add(p);
            }   
            return result;
        }


        RenderManager RenderManager => TextEditor.RenderManager;
        TextEditor TextEditor => textEditor;
    }


}
