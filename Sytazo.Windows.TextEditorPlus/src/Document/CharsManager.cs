/*
 * Keeps a flat list of char objects and a paragraph tree over the same content in step, and
 * recomputes the phrase and punctuation indexes after each change. Edits go through Replace, which
 * raises CharsChanging and updates Chars. It then patches the tree with RemoveInner and
 * InsertInner, or rebuilds it with Rebuild when the whole document is replaced, and finally raises
 * CharsChanged. Paragraph lengths include their delimiter, and SetParagraphLength reads chars back
 * from Chars to size that delimiter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Sytazo.Windows.TextEditorPlus.Utils;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    ///     CharsManager 维护数据的顺序结构和链式结构之间的一致性
    ///     
    ///     当执行 Insert 和 Remove 操作时，CharsManager 会自动修正链表，以保证数据一致性
    ///     
    ///     CharsManager 管理文档的各种事件
    /// </summary>
    public class CharsManager
    {
        #region 文档段落事件
        /// <summary>
        /// ParagraphInserted fires from InsertParagraphAfter. ParagraphRemoving and
        /// ParagraphRemoved bracket each node removal in RemoveInner. DocumentTreeBuilt passes the
        /// new node list at the end of Rebuild.
        /// </summary>
        internal event Action<ParagraphNode> ParagraphInserted;
        internal event Action<ParagraphNode> ParagraphRemoving;
        internal event Action<ParagraphNode> ParagraphRemoved;
        internal event Action<List<ParagraphNode>> DocumentTreeBuilt;

        /// <summary>
        /// 文档序列改变之前 CharsManager 触发的事件
        /// </summary>
        internal event Action<CharChangeEventArgs> CharsChanging;

        /// <summary>
        /// 文档序列改变之后 CharsManager 触发的事件
        /// </summary>
        internal event Action<CharChangeEventArgs> CharsChanged;

        /// <summary>
        /// 文档树实例
        /// </summary>
        internal ParagraphTree ParagraphTree { get; }
        #endregion

        #region Chars容器集
        /// <summary>
        /// 文档字符集
        /// </summary>
        internal List<ICharObject> Chars { get; }

        /// <summary>
        /// 文档字符数
        /// </summary>
        internal int CharCount => Chars.Count;
        #endregion

        #region 依赖注入对象实例
        internal GeometryPool GeometryPool { get; set; } = new GeometryPool();
        #endregion

        #region 词组分段序列支持
        /// <summary>
        /// OnCharsChanged fills this with every match of TextWrapContinuousPhraseRegexPattern, in
        /// text order, and empties and refills it on each change.
        /// </summary>
        internal List<PhraseSegment> ContinuousPhraseGroups { get; } = new();

        internal List<PhraseSegment> IndependentPhraseGroups { get; } = new();

        /// <summary>
        /// Holds each position inside a run of punctuation; a run starting at 4 with length 3 adds
        /// 4, 5 and 6.
        /// </summary>
        internal List<int> InterPunctuationIndexes { get; } = new();

        /// <summary>
        /// Hands back the stored group itself, with its full range and Text; when groups overlap,
        /// the first one in the list wins.
        /// </summary>
        internal bool TryGetOriginalContinuousPhraseGroup(int index, out PhraseSegment continuousPhraseSegment)
        {
            continuousPhraseSegment = null;
            if (ContinuousPhraseGroups.Any(x => x.Contains(index)))
            {
                continuousPhraseSegment = ContinuousPhraseGroups.First(x => x.Contains(index));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns a new segment from index to the end of the containing group, with Text left
        /// null; for a group at 3 of length 5 and index 5 it gives Length 3+5-5 = 3.
        /// </summary>
        internal bool TryGetContinuousPhraseGroup(int index, out PhraseSegment continuousPhraseSegment)
        {
            continuousPhraseSegment = null;
            var phrase = ContinuousPhraseGroups.FirstOrDefault(x => x.Contains(index));
            if (phrase == null)
            {
                return false;
            }

            continuousPhraseSegment = new PhraseSegment
            {
                Index = index, Length = phrase.Index + phrase.Length - index
            };
            return true;
        }

        internal bool TryGetIndependentPhraseGroup(int index, out PhraseSegment independentPhraseSegment)
        {
            independentPhraseSegment = null;
            var phrase = IndependentPhraseGroups.FirstOrDefault(x => x.Contains(index));
            if (phrase == null)
            {
                return false;
            }

            independentPhraseSegment = new PhraseSegment
            {
                Index = index, Length = phrase.Index + phrase.Length - index
            };
            return true;
        }

        private void OnCharsChanged(CharChangeEventArgs e)
        {
            ContinuousPhraseGroups.Clear();
            IndependentPhraseGroups.Clear();
            InterPunctuationIndexes.Clear();

            if (CharCount == 0)
            {
                return;
            }

            var text = GetText(0, CharCount);
            // A surrogate pair collapses to one character, so each pair takes a single position in
            // the matched text.
            text = Regex.Replace(text, @"([\ud800-\udbff][\udc00-\udfff])", "�");
            text = TextHelperInner.PreHandleNewLine(text);
            // The pair is swapped for two characters rather than removed, so the length and every
            // later index stay the same while the patterns no longer see a CRLF.
            text = text.Replace("\r\n", "\uFFFE\uFFFE");
            
            text = Regex.Replace(text, @"[\uE230-\uE34F]", "1");
            foreach (Match match in Regex.Matches(text, TextWrapContinuousPhraseRegexPattern))
            {
                PhraseSegment phraseSegment = new PhraseSegment
                {
                    Index = match.Index, Length = match.Length, Text = match.Value
                };
                ContinuousPhraseGroups.Add(phraseSegment);
            }

            foreach (Match match in Regex.Matches(text, RegexPatterns.IndependentPhrase))
            {
                PhraseSegment phraseSegment = new PhraseSegment
                {
                    Index = match.Index, Length = match.Length, Text = match.Value
                };
                IndependentPhraseGroups.Add(phraseSegment);
            }

            foreach (Match match in Regex.Matches(text, @"[\p{P}]+"))
            {
                for (int i = match.Index; i < match.Index + match.Length; i++)
                {
                    InterPunctuationIndexes.Add(i);
                }
            }
        }

        private string _textWrapContinuousPhraseRegexPattern = RegexPatterns.ContinuousPhrase;

        /// <summary>
        /// Read only when OnCharsChanged runs, so a new pattern takes effect at the next change
        /// rather than at once.
        /// </summary>
        internal string TextWrapContinuousPhraseRegexPattern
        {
            get => _textWrapContinuousPhraseRegexPattern;
            set => _textWrapContinuousPhraseRegexPattern = value;
        }
        #endregion

        #region 构造函数
        internal CharsManager()
        {
            Chars = new List<ICharObject>();
            ParagraphTree = new ParagraphTree();
            CharsChanged += OnCharsChanged;
            Rebuild();
        }
        #endregion

        #region 获取基本方法
        /// <summary>
        /// 获取指定偏移和长度范围内的字符
        /// </summary>
        /// <param name="offset">偏移量</param>
        /// <param name="length">长度</param>
        /// <returns>字符序列</returns>
        internal List<ICharObject> GetChars(int offset, int length)
        {
            // GetRange throws ArgumentException, or its subclass ArgumentOutOfRangeException, for
            // a bad range; it is rethrown with the count, offset, length and every char's text
            // attached.
            try
            {
                return Chars.GetRange(offset, length);
            }
            catch (ArgumentException e)
            {
                throw new ArgumentException($"获取字符的偏移量和长度超出数组的界限，字符数组 {nameof(Chars)} {nameof(Chars.Count)}={Chars.Count} Offset={offset} Length={length} 当前字符数组内容为{string.Join(" ", Chars.Select(temp => "[" + temp.ToText() + "]"))}", e)
                {
                    Data = { { nameof(Chars), Chars }, { "Offset", offset }, { "Length", length } }
                };
            }
        }
        #endregion

        internal ICharObject GetCharAt(int documentOffset)
        {
            return Chars[documentOffset];
        }

        internal void Replace(ISegment segment, IReadOnlyList<ICharObject> charObjects)
        {
            Replace(segment.StartOffset, segment.Length, charObjects);
        }

        /// <summary>
        /// A null chars list throws before any event is raised, and a range outside Chars throws
        /// from GetChars, also before CharsChanging.
        /// </summary>
        private void Replace(int offset, int length, IReadOnlyList<ICharObject> chars)
        {
            if (chars == null)
            {
                throw new ArgumentNullException(nameof(chars));
            }

            // 没有更改，不发出Changing和Changed事件
            if (length == 0 && chars.Count == 0)
            {
                return;
            }


            // GetChars returns a new list, so the args keep the removed chars after Chars is
            // edited below.
            var args = new CharChangeEventArgs(offset, GetChars(offset, length), chars);

            CharsChanging?.Invoke(args);


            // 替换整个文档
            if (offset == 0 && length == Chars.Count)
            {
                // Remove old
                RemoveInner(offset, length);

                // Insert new
                Chars.Clear();
                Chars.AddRange(chars);

                // Rebuild resets and recomputes every paragraph from the new Chars, so only its
                // result counts for the tree.
                Rebuild();
            }
            else
            {
                // Remove old
                Chars.RemoveRange(offset, length);
                // Chars is edited before the tree so that SetParagraphLength reads delimiter chars
                // at their new positions, while the tree lookups still use the old lengths.
                RemoveInner(offset, length);

                // Insert new
                if (chars.Any())
                {
                    Chars.InsertRange(offset, chars);
                    InsertInner(offset, chars);
                }
            }

            CharsChanged?.Invoke(args);
        }

        /// <summary>
        /// Gives the position one char before where the caret lands: a pure delete at 10 gives 9,
        /// and inserting 3 chars at 10 gives 12, with a replace handled like an insert. A delete at
        /// offset 0 gives -1, which matches StartOffset - 1 of the first paragraph and so sets
        /// IsAtParagraphStart.
        /// </summary>
        internal CaretOffset GetNewCaretOffset(CharChangeEventArgs e)
        {
            CaretOffset caretOffset = default;
            if (e.RemoveLength != 0 && e.InsertLength == 0)
            {
                // 删除
                caretOffset.Offset = e.Offset;
            }
            else if (e.RemoveLength == 0 && e.InsertLength != 0)
            {
                // 插入
                caretOffset.Offset = e.Offset + e.InsertLength;
            }
            else
            {
                // 替换
                caretOffset.Offset = e.Offset + e.InsertLength;
            }

            caretOffset.Offset -= 1;


            foreach (ParagraphNode item in this.ParagraphTree)
            {
                if (!item.IsDeleted)
                {
                    // Being just before a paragraph's StartOffset, on the delimiter that ends the
                    // previous paragraph, means the caret sits at the start of this paragraph.
                    if (caretOffset.Offset == item.StartOffset - 1)
                    {
                        caretOffset.IsAtParagraphStart = true;
                    }
                }
            }

            return caretOffset;
        }

        /// <summary>
        /// Concatenates ToText of each char in the range, so it throws under the same range rules
        /// as GetChars.
        /// </summary>
        internal string GetText(int offset, int length)
        {
            var chars = GetChars(offset, length);
            var textStringBuilder = new System.Text.StringBuilder();
            chars.ForEach(x => { textStringBuilder.Append(x.ToText()); });
            return textStringBuilder.ToString();
        }

        /// <summary>
        /// 通过当前段落序列 Chars 中的换行符重建文档树
        /// </summary>
        private void Rebuild()
        {
            // Reuses the first node, resets it and every node after it, then walks the delimiters
            // found by NextNewParagraph; each delimiter closes a paragraph that runs from the
            // previous end through the delimiter.
            ParagraphNode paragraphNode = this.ParagraphTree.GetParagraphNodeByNumber(1);
            // 重置链表节点
            for (ParagraphNode item = paragraphNode.NextNode; item != null; item = item.NextNode)
            {
                // 数据操作
                item.ResetNode();
            }

            paragraphNode.ResetNode();

            // 获取第一个分隔符所在段落信息
            SimpleSegment simpleSegment = TextUtilities.NextNewParagraph(this.Chars, 0);
            List<ParagraphNode> textLinks = new List<ParagraphNode>();
            int offset = 0;
            while (simpleSegment != SimpleSegment.Invalid)
            {
                // For a five-char document with a one-char delimiter at 2, the first paragraph
                // gets 2+1-0 = 3 with DelimiterLength 1, and offset moves to 3.
                paragraphNode.TotalLength = simpleSegment.StartOffset + simpleSegment.Length - offset;
                paragraphNode.DelimiterLength = simpleSegment.Length;

                offset = simpleSegment.StartOffset + simpleSegment.Length;

                textLinks.Add(paragraphNode);

                paragraphNode = new ParagraphNode();

                simpleSegment = TextUtilities.NextNewParagraph(this.Chars, offset);
            }

            // The tail after the last delimiter always forms one more paragraph, possibly of
            // length 0.
            paragraphNode.TotalLength = CharCount - offset;
            textLinks.Add(paragraphNode);

            this.ParagraphTree.RebuildTree(textLinks);
            DocumentTreeBuilt?.Invoke(textLinks);
        }

        /// <summary>
        /// 与 Replace 操作相反
        /// </summary>
        /// <param name="offset">偏移量</param>
        /// <param name="length">长度</param>
        private void RemoveInner(int offset, int length)
        {
            // Adjusts paragraphs for a removal of length chars at offset; in the partial path,
            // Chars has already lost them while the tree still holds the old lengths.
            if (length == 0)
            {
                return;
            }

            // 根据给定的字符偏移找到第一个需要删除的段落
            ParagraphNode firstParagraph = this.ParagraphTree.GetParagraphNodeByDocumentOffset((DocumentOffset)offset);
            int firstParagraphOffset = firstParagraph.StartOffset;
            if (offset + length < firstParagraphOffset + firstParagraph.TotalLength)
            {
                // 待删除字符偏移和长度位于第一个段落之内，该段落不会被全部删除
                SetParagraphLength(firstParagraph, firstParagraph.TotalLength - length);
                return;
            }

            int lengthInFirstParagraph = firstParagraphOffset + firstParagraph.TotalLength - offset;
            // 找到要删除的最后一个段落的偏移位置
            ParagraphNode lastParagraph = this.ParagraphTree.GetParagraphNodeByDocumentOffset((DocumentOffset)(offset + length));
            if (lastParagraph == firstParagraph)
            {
                // 待删除字符偏移和长度位于同一段落之内，该段落不会被全部删除
                SetParagraphLength(firstParagraph, firstParagraph.TotalLength - length);
                return;
            }

            // 当前段落内剩余字符数
            int currentParagraphLeftLength = lastParagraph.StartOffset + lastParagraph.TotalLength -
                                             (offset + length);

            // Removes every paragraph after the first, up to and including the last, raising
            // ParagraphRemoving and ParagraphRemoved around each.
            ParagraphNode nextParagraph = firstParagraph.NextNode;
            ParagraphNode item;
            do
            {
                // 进入待删除段落
                item = nextParagraph;

                // 向后移动指针
                nextParagraph = nextParagraph.NextNode;

                // 删除掉多余的段落
                ParagraphRemoving?.Invoke(item);
                this.ParagraphTree.RemoveParagraphNode(item);
                ParagraphRemoved?.Invoke(item);
            } while (item != lastParagraph);

            // The first paragraph keeps its part before offset and takes over the last paragraph's
            // tail. With paragraphs of 4, 4 and 3 chars and a removal at 2 of length 7, the tail
            // is 8+3-9 = 2, and the first paragraph becomes 4-2+2 = 4, which equals 11-7.
            SetParagraphLength(firstParagraph, firstParagraph.TotalLength - lengthInFirstParagraph + currentParagraphLeftLength);
        }

        /// <summary>
        /// 在指定的区间内插入字符序列，该方法将 Chars 插入到段落 ParagraphTree 中
        /// </summary>
        /// <param name="offset">偏移量</param>
        /// <param name="chars">字符序列</param>
        private void InsertInner(int offset, IReadOnlyList<ICharObject> chars)
        {
            // Expects Chars to hold the inserted chars already. Without a delimiter, the target
            // paragraph just grows; otherwise each inserted delimiter cuts a paragraph, and the
            // old text after offset moves to the newest one.
            ParagraphNode targetParagraphNode = this.ParagraphTree.GetParagraphNodeByDocumentOffset((DocumentOffset)offset);
            SimpleSegment simpleSegment = TextUtilities.NextNewParagraph(chars, 0);
            int insertCount = chars.Count;
            if (simpleSegment == SimpleSegment.Invalid)
            {
                SetParagraphLength(targetParagraphNode, targetParagraphNode.TotalLength + insertCount);
                return;
            }

            int nextParagraphOffset = 0;
            while (simpleSegment != SimpleSegment.Invalid)
            {
                // Inserting x, newline, y at 1 into paragraph "ab" gives 1+1+1 = 3 and a tail of
                // 0+2-1-0 = 1. The paragraph becomes "ax" plus newline, a new paragraph holds "b",
                // and the step after the loop adds 3-2 = 1 for "y".
                int offsetInCurrentParagraph = offset + simpleSegment.StartOffset + simpleSegment.Length;
                int lengthInCurrentParagraph = targetParagraphNode.StartOffset + targetParagraphNode.TotalLength - offset - nextParagraphOffset;
                targetParagraphNode = SetParagraphLength(targetParagraphNode, offsetInCurrentParagraph - targetParagraphNode.StartOffset);

                ParagraphNode newParagraph = InsertParagraphAfter(targetParagraphNode, lengthInCurrentParagraph);
                newParagraph = SetParagraphLength(newParagraph, lengthInCurrentParagraph);

                targetParagraphNode = newParagraph;


                nextParagraphOffset = simpleSegment.StartOffset + simpleSegment.Length;

                simpleSegment = TextUtilities.NextNewParagraph(chars, nextParagraphOffset);
            }

            // Inserted chars after the last delimiter join the tail paragraph; when chars ends
            // with a delimiter, nothing is added.
            if (nextParagraphOffset != insertCount)
            {
                SetParagraphLength(targetParagraphNode, targetParagraphNode.TotalLength + insertCount - nextParagraphOffset);
            }
        }

        /// <summary>
        /// Updates the tree only when the length changes, then sets DelimiterLength from the
        /// paragraph's last chars in Chars: a lone carriage return or line feed counts 1, a
        /// carriage return then a line feed counts 2, and anything else counts 0.
        /// </summary>
        private ParagraphNode SetParagraphLength(ParagraphNode paragraph, int newTotalLength)
        {
            if (newTotalLength - paragraph.TotalLength != 0)
            {
                paragraph.TotalLength = newTotalLength;
                ParagraphTree.UpdateAfterChildrenChange(paragraph);
            }

            if (newTotalLength == 0)
            {
                paragraph.DelimiterLength = 0;
                return paragraph;
            }

            int paragraphOffset = paragraph.StartOffset;
            ICharObject paragraphEndChar = GetCharAt(paragraphOffset + newTotalLength - 1);
            if (paragraphEndChar.Equals("\r"))
            {
                paragraph.DelimiterLength = 1;
            }
            else if (paragraphEndChar.Equals("\n"))
            {
                // 是换行，看看前一个是不是回车
                if (newTotalLength >= 2 && GetCharAt(paragraphOffset + newTotalLength - 2).Equals("\r"))
                {
                    paragraph.DelimiterLength = 2;
                }
                else if (newTotalLength == 1 && paragraphOffset > 0 &&
                         GetCharAt(paragraphOffset - 1).Equals("\r"))
                {
                    ParagraphNode prev = paragraph.PreviousNode;
                    this.ParagraphTree.RemoveParagraphNode(paragraph);
                    return SetParagraphLength(prev, prev.TotalLength + 1);
                }
                else
                {
                    paragraph.DelimiterLength = 1;
                }
            }
            else
            {
                paragraph.DelimiterLength = 0;
            }

            return paragraph;
        }

        /// <summary>
        /// Inserts the node and raises ParagraphInserted; callers then run it through
        /// SetParagraphLength to set its delimiter.
        /// </summary>
        private ParagraphNode InsertParagraphAfter(ParagraphNode paragraph, int length)
        {
            ParagraphNode text = this.ParagraphTree.InsertParagraphNodeAfter(paragraph, length);
            ParagraphInserted?.Invoke(text);
            return text;
        }
    }

    internal static class CharsManagerExtensions
    {
        /// <summary>
        /// The end is clamped to CharCount, so for offset 3, length 10 and 8 chars it checks
        /// positions 3 to 7; an empty range yields true.
        /// </summary>
        public static bool IsAllWhiteSpace(this CharsManager charsManager, int offset, int length)
        {
            int to = offset + length;
            to = Math.Min(to, charsManager.CharCount);
            List<ICharObject> charItems = charsManager.Chars;
            for (int i = offset; i < to; i++)
            {
                if (!string.IsNullOrWhiteSpace(charItems[i].ToText()))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
