/*
 * Tests how ParagraphTree keeps paragraph numbers, start offsets and the NextNode/PreviousNode
 * links consistent through rebuild, insertion, length change and removal. Each node's TotalLength
 * includes its delimiter. Its start offset is the sum of the TotalLengths before it, so changing
 * or removing one node shifts every paragraph after it.
 */
using System.Collections.Generic;
using System.Linq;
using Sytazo.Windows.TextEditorPlus.Document;
using Xunit;

namespace Sytazo.Windows.TextEditorPlus.Tests
{
    /// <summary>
    /// The paragraph list that CharsManager drives: lengths include the delimiter, Length does not.
    /// </summary>
    public class ParagraphTreeTests
    {
        /// <summary>"ab\n" + "cde\r\n" + "" as CharsManager.Rebuild hands it over.</summary>
        private static ParagraphTree BuildTree()
        {
            // A new tree already holds paragraph 1. It is reset and reused as the first node of
            // the rebuilt list.
            var tree = new ParagraphTree();
            var first = tree.GetParagraphNodeByNumber(1);
            first.ResetNode();
            first.TotalLength = 3;
            first.DelimiterLength = 1;
            // TotalLengths 3, 5 and 0 give start offsets 0, 3 and 8. Without delimiters the
            // lengths are 2, 3 and 0, so the end offsets are 2, 6 and 8.
            tree.RebuildTree(new List<ParagraphNode>
            {
                first,
                new ParagraphNode { TotalLength = 5, DelimiterLength = 2 },
                new ParagraphNode()
            });
            return tree;
        }

        [Fact]
        public void RebuildTree_GivesNumbersOffsetsAndLengthsWithoutDelimiters()
        {
            var tree = BuildTree();

            Assert.Equal(3, tree.ParagraphCount);
            Assert.Equal(new[] { 1, 2, 3 }, tree.Select(x => x.ParagraphNumber));
            Assert.Equal(new[] { 0, 3, 8 }, tree.Select(x => x.StartOffset));
            Assert.Equal(new[] { 2, 3, 0 }, tree.Select(x => x.Length));
            Assert.Equal(new[] { 2, 6, 8 }, tree.Select(x => x.EndOffset));
            Assert.Same(tree.ElementAt(1), tree.First().NextNode);
            Assert.Same(tree.ElementAt(1), tree.Last().PreviousNode);
            Assert.Null(tree.Last().NextNode);
        }

        [Fact]
        public void RebuildTree_MarksNodesThatAreNotKeptAsDeleted()
        {
            var tree = BuildTree();
            var old = tree.ElementAt(1);

            // Nodes left out of the new list are marked deleted, and the kept first node is not.
            tree.RebuildTree(new List<ParagraphNode> { tree.First() });

            Assert.True(old.IsDeleted);
            Assert.False(tree.First().IsDeleted);
            Assert.Equal(1, tree.ParagraphCount);
        }

        [Theory]
        [InlineData(2, 1)] // the "\n" belongs to the paragraph it ends
        [InlineData(3, 2)]
        [InlineData(8, 3)] // the empty last paragraph at the end of the document
        public void GetParagraphNodeByDocumentOffset_FindsTheParagraphHoldingTheChar(int offset, int expectedNumber)
        {
            // Offset 2 is the "\n" that ends "ab", so it is in paragraph 1. Offset 3 is "c", in
            // paragraph 2. Offset 8 equals the document length 3 + 5, so it is in the empty last
            // paragraph.
            Assert.Equal(expectedNumber, BuildTree().GetParagraphNodeByDocumentOffset(offset).ParagraphNumber);
        }

        [Fact]
        public void GetParagraphNodeByCaretOffset_CaretAfterTheDelimiterIsInTheNextParagraph()
        {
            var tree = BuildTree();

            // A caret offset N sits after the char at index N. The default caret resolves to
            // paragraph 1.
            Assert.Equal(1, tree.GetParagraphNodeByCaretOffset(CaretOffset.Default).ParagraphNumber);
            // caret after "b", before "\n"
            Assert.Equal(1, tree.GetParagraphNodeByCaretOffset(new CaretOffset { Offset = 1 }).ParagraphNumber);
            // caret after "\n"
            Assert.Equal(2, tree.GetParagraphNodeByCaretOffset(new CaretOffset { Offset = 2, IsAtParagraphStart = true }).ParagraphNumber);
            // Offset 7 is after the "\n" at index 7 that ends "cde\r\n", so a caret marked as at a
            // paragraph start lies in the empty third paragraph.
            Assert.Equal(3, tree.GetParagraphNodeByCaretOffset(new CaretOffset { Offset = 7, IsAtParagraphStart = true }).ParagraphNumber);
        }

        [Fact]
        public void InsertAndLengthChange_UpdateTheOffsetsOfTheFollowingParagraphs()
        {
            var tree = BuildTree();
            var first = tree.First();

            // "ab\n" becomes "ab" + "X\n": the first paragraph is cut and a new one follows it
            first.TotalLength = 2;
            // UpdateAfterChildrenChange tells the tree the first node's length changed, so the
            // offsets after it are worked out again.
            first.DelimiterLength = 0;
            tree.UpdateAfterChildrenChange(first);
            // The new node takes 2 chars, as the start offsets 0, 2, 4, 9 show: the old second and
            // third paragraphs move from 3 and 8 to 4 and 9.
            var inserted = tree.InsertParagraphNodeAfter(first, 2);
            inserted.DelimiterLength = 1;

            Assert.Equal(2, inserted.ParagraphNumber);
            Assert.Equal(new[] { 0, 2, 4, 9 }, tree.Select(x => x.StartOffset));
            Assert.Equal(new[] { 1, 2, 3, 4 }, tree.Select(x => x.ParagraphNumber));
            Assert.Same(inserted, first.NextNode);
            // Offset 3 is the "\n" of "X\n", which now belongs to the inserted paragraph.
            Assert.Same(inserted, tree.GetParagraphNodeByDocumentOffset(3));
        }

        [Fact]
        public void RemoveParagraphNode_MarksTheNodeAndRenumbersTheRest()
        {
            var tree = BuildTree();
            var second = tree.ElementAt(1);
            var last = tree.Last();

            // Removing the 5-char second paragraph clears its NextNode and renumbers the last
            // paragraph to 2. The last paragraph's start offset drops from 8 to 3.
            tree.RemoveParagraphNode(second);

            Assert.True(second.IsDeleted);
            Assert.Null(second.NextNode);
            Assert.Equal(2, tree.ParagraphCount);
            Assert.Equal(2, last.ParagraphNumber);
            Assert.Equal(3, last.StartOffset);
            Assert.Same(last, tree.GetParagraphNodeByNumber(2));
        }
    }
}
