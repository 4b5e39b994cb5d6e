/*
 * Keeps the document's paragraphs in order and caches each node's owning tree, index and start
 * offset. Every insert, removal, rebuild or length change calls Update from the first affected
 * index. Update walks forward summing TotalLength into StartOffset, so later lookups by number or
 * offset read only cached values. A new tree starts with one empty paragraph.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// 文档的段落序列，缓存每个段落的起始偏移和段落号，每次结构或长度变化后重新计算
    /// </summary>
    public class ParagraphTree : IEnumerable<ParagraphNode>
    {
        private readonly List<ParagraphNode> _nodes = new List<ParagraphNode>();

        public ParagraphTree()
        {
            var node = new ParagraphNode();
            _nodes.Add(node);
            Update(0);
        }

        /// <summary>
        /// 段落数
        /// </summary>
        public int ParagraphCount => _nodes.Count;

        internal ParagraphNode GetNodeAt(int index)
        {
            return index >= 0 && index < _nodes.Count ? _nodes[index] : null;
        }

        /// <summary>
        /// 根据段落号获取段落，段落号从 1 开始
        /// </summary>
        public ParagraphNode GetParagraphNodeByNumber(int paragraphNumber)
        {
            // There is no range check here: a number below 1 or above ParagraphCount throws from
            // the list indexer.
            return _nodes[paragraphNumber - 1];
        }

        /// <summary>
        /// 获取包含文档偏移处字符的段落，段落的范围包括分隔符；小于 0 取第一段，超出文档取最后一段
        /// </summary>
        public ParagraphNode GetParagraphNodeByDocumentOffset(DocumentOffset offset)
        {
            // 找最后一个起始偏移不大于 offset 的段落
            int value = offset.Offset;
            int low = 0, high = _nodes.Count - 1;
            while (low < high)
            {
                // Rounding middle up lets low = middle always make progress. With starts 0, 5, 8
                // and offset 6, the search tries 1 and then 2, and returns the paragraph at 5. A
                // negative offset ends at index 0.
                int middle = (low + high + 1) / 2;
                if (_nodes[middle].StartOffset <= value)
                {
                    low = middle;
                }
                else
                {
                    high = middle - 1;
                }
            }

            return _nodes[low];
        }

        /// <summary>
        /// 在指定段落之后插入一个长度为 length 的新段落
        /// </summary>
        public ParagraphNode InsertParagraphNodeAfter(ParagraphNode paragraphNode, int length)
        {
            var newNode = new ParagraphNode { TotalLength = length };
            _nodes.Insert(paragraphNode.Index + 1, newNode);
            // Updating from the anchor places the new node at the anchor's end and sets the new
            // node's Tree and Index, which are unset until this call.
            Update(paragraphNode.Index);
            return newNode;
        }

        /// <summary>
        /// 删除段落，被删除的段落标记为 <see cref="ParagraphNode.IsDeleted"/>
        /// </summary>
        public void RemoveParagraphNode(ParagraphNode paragraphNode)
        {
            int index = paragraphNode.Index;
            // With lengths 5, 3, 4, removing the second node leaves Update(1) to set the last
            // node's StartOffset to 5. Removing the last node is clamped inside Update.
            _nodes.RemoveAt(index);
            paragraphNode.IsDeleted = true;
            Update(index);
        }

        /// <summary>
        /// 用新的段落序列替换全部段落，不在新序列中的旧段落被标记为删除
        /// </summary>
        public void RebuildTree(List<ParagraphNode> paragraphNodes)
        {
            // Marking must happen before Clear, while the old list still exists. Contains compares
            // references, and kept nodes are made live again by Update.
            foreach (var node in _nodes)
            {
                if (!paragraphNodes.Contains(node))
                {
                    node.IsDeleted = true;
                }
            }

            _nodes.Clear();
            _nodes.AddRange(paragraphNodes);
            Update(0);
        }

        /// <summary>
        /// 段落长度改变后更新其后段落的偏移
        /// </summary>
        public void UpdateAfterChildrenChange(ParagraphNode paragraphNode)
        {
            Update(paragraphNode.Index);
        }

        private void Update(int fromIndex)
        {
            // An empty list clamps to 0, and the loop then does nothing.
            fromIndex = Math.Max(0, Math.Min(fromIndex, _nodes.Count - 1));
            int offset = fromIndex == 0 ? 0 : _nodes[fromIndex - 1].StartOffset + _nodes[fromIndex - 1].TotalLength;
            for (int i = fromIndex; i < _nodes.Count; i++)
            {
                var node = _nodes[i];
                node.Tree = this;
                node.Index = i;
                node.IsDeleted = false;
                node.StartOffset = offset;
                offset += node.TotalLength;
            }
        }

        public IEnumerator<ParagraphNode> GetEnumerator() => _nodes.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
