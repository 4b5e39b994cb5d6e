/*
 * Exposes a paragraph's line properties as a read-only indexed list of IReadonlyLineProperty. It
 * also carries the front and behind document offsets read from the paragraph's node in the
 * constructor.
 */
using Sytazo.Windows.TextEditorPlus.Document;
using System.Collections;
using System.Collections.Generic;

namespace Sytazo.Windows.TextEditorPlus.Render {
    /// <summary>
    /// 段落行信息
    /// </summary>
    public class ParagraphLinesInfo : IReadOnlyList<IReadonlyLineProperty> {
        private readonly DocumentOffset frontOffset;
        private readonly DocumentOffset behindOffset;
        private readonly List<LineProperty> lineInfo;
        internal ParagraphLinesInfo(ParagraphBase paragraph) {
            var x = paragraph.ParagraphLineInfoRenderedData;
            lineInfo = x;
            var paragraphNode = paragraph.ParagraphNode;
            frontOffset = paragraphNode.FrontOffset;
            behindOffset = paragraphNode.BehindOffset;
        }
        /// <summary>
        /// 段落数据范围开头偏移量
        /// </summary>
        public DocumentOffset FrontOffset => frontOffset;
        /// <summary>
        /// 段落数据范围结尾偏移量
        /// </summary>
        public DocumentOffset BehindOffset => behindOffset;
        /// <summary>
        /// Returns the list's own enumerator; interface covariance lets an enumerator of
        /// LineProperty serve as one of IReadonlyLineProperty, and the indexer and Count read that
        /// same list.
        /// </summary>
        public IEnumerator<IReadonlyLineProperty> GetEnumerator() {
            return lineInfo.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator() {
            return lineInfo.GetEnumerator();
        }
        public int Count => lineInfo.Count;
        public IReadonlyLineProperty this[int index] => lineInfo[index];
    }
}
