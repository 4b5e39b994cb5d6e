/*
 * Builds new text selections for keyboard selection commands. Select maps a SelectionType to one
 * worker method, and the Shift and Control+Shift cases first remap the key direction through the
 * document's ArrangingType. Each worker pairs an anchor with a new caret offset, mostly obtained
 * from CaretNavigationHelper. The character, line and boundary workers keep the anchor from
 * GetStartOffset, so repeated calls extend from the same point. The word workers instead choose
 * their anchor from the selection edge opposite the caret. Every result is a newly constructed
 * Selection, and the current selection and caret are only read here, not reassigned.
 */
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Editing;
using System;
using System.Linq;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
    public static class TextSelectHelper
    {
        /// <summary>
        /// Select
        /// </summary>
        public static ISelection Select(TextArea textArea, SelectionType type)
        {
            // Logical directions such as LeftByCharacter go straight to a worker, while the Shift
            // and ControlShift cases depend on the layout; any value outside the listed cases
            // throws ArgumentOutOfRangeException instead of returning a selection.
            switch (type)
            {
                case SelectionType.All: return SelectAll(textArea);
                case SelectionType.ShiftLeft: return SelectByShiftLeft(textArea);
                case SelectionType.ShiftRight: return SelectByShiftRight(textArea);
                case SelectionType.ControlShiftLeft: return SelectByControlShiftLeft(textArea);
                case SelectionType.ControlShiftRight: return SelectByControlShiftRight(textArea);
                case SelectionType.ShiftUp: return SelectByShiftUp(textArea);
                case SelectionType.ShiftDown: return SelectByShiftDown(textArea);
                case SelectionType.ControlShiftUp: return SelectByControlShiftUp(textArea);
                case SelectionType.ControlShiftDown: return SelectByControlShiftDown(textArea);

                case SelectionType.LeftByCharacter: return SelectLeftByCharacter(textArea);
                case SelectionType.RightByCharacter: return SelectRightByCharacter(textArea);
                case SelectionType.LeftByWord: return SelectLeftByWord(textArea);
                case SelectionType.RightByWord: return SelectRightByWord(textArea);
                case SelectionType.UpByLine: return SelectUpByLine(textArea);
                case SelectionType.DownByLine: return SelectDownByLine(textArea);
                case SelectionType.LineStart: return SelectToLineStart(textArea);
                case SelectionType.LineEnd: return SelectToLineEnd(textArea);
                case SelectionType.DocumentStart: return SelectToDocumentStart(textArea);
                case SelectionType.DocumentEnd: return SelectToDocumentEnd(textArea);
                default: throw new ArgumentOutOfRangeException(nameof(type), type, "the selectionType is not validate");
            }
        }

        /// <summary>
        /// Maps Shift+Left by layout: Horizontal selects one character back, Vertical one line
        /// down, Mongolian one line up; a layout value outside these three throws.
        /// </summary>
        private static ISelection SelectByShiftLeft(TextArea textArea)
        {
            switch (textArea.DocumentManager.ArrangingType)
            {
                case ArrangingType.Horizontal: return SelectLeftByCharacter(textArea);
                case ArrangingType.Vertical: return SelectDownByLine(textArea);
                case ArrangingType.Mongolian: return SelectUpByLine(textArea);

                default: throw new ArgumentOutOfRangeException(nameof(textArea.DocumentManager.ArrangingType), textArea.DocumentManager.ArrangingType, "the arrangingtype is not validate");
            }
        }

        /// <summary>
        /// Mirror of SelectByShiftLeft: Horizontal selects one character forward, Vertical one line
        /// up, Mongolian one line down.
        /// </summary>
        private static ISelection SelectByShiftRight(TextArea textArea)
        {
            switch (textArea.DocumentManager.ArrangingType)
            {
                case ArrangingType.Horizontal: return SelectRightByCharacter(textArea);
                case ArrangingType.Vertical: return SelectUpByLine(textArea);
                case ArrangingType.Mongolian: return SelectDownByLine(textArea);

                default: throw new ArgumentOutOfRangeException(nameof(textArea.DocumentManager.ArrangingType), textArea.DocumentManager.ArrangingType, "the arrangingtype is not validate");
            }
        }

        /// <summary>
        /// Vertical and Mongolian layouts both turn Shift+Up into a one-character step back along
        /// the text, while Horizontal moves a line up.
        /// </summary>
        private static ISelection SelectByShiftUp(TextArea textArea)
        {
            switch (textArea.DocumentManager.ArrangingType)
            {
                case ArrangingType.Horizontal: return SelectUpByLine(textArea);
                case ArrangingType.Vertical:
                case ArrangingType.Mongolian: return SelectLeftByCharacter(textArea);

                default: throw new ArgumentOutOfRangeException(nameof(textArea.DocumentManager.ArrangingType), textArea.DocumentManager.ArrangingType, "the arrangingtype is not validate");
            }
        }

        /// <summary>
        /// Vertical and Mongolian layouts both turn Shift+Down into a one-character step forward,
        /// while Horizontal moves a line down.
        /// </summary>
        private static ISelection SelectByShiftDown(TextArea textArea)
        {
            switch (textArea.DocumentManager.ArrangingType)
            {
                case ArrangingType.Horizontal: return SelectDownByLine(textArea);
                case ArrangingType.Vertical:
                case ArrangingType.Mongolian: return SelectRightByCharacter(textArea);

                default: throw new ArgumentOutOfRangeException(nameof(textArea.DocumentManager.ArrangingType), textArea.DocumentManager.ArrangingType, "the arrangingtype is not validate");
            }
        }

        /// <summary>
        /// Only the Horizontal case differs from SelectByShiftLeft, stepping by word; in Vertical
        /// and Mongolian layouts the Control key changes nothing and the result is the same line
        /// move.
        /// </summary>
        private static ISelection SelectByControlShiftLeft(TextArea textArea)
        {
            switch (textArea.DocumentManager.ArrangingType)
            {
                case ArrangingType.Horizontal: return SelectLeftByWord(textArea);
                case ArrangingType.Vertical: return SelectDownByLine(textArea);
                case ArrangingType.Mongolian: return SelectUpByLine(textArea);

                default: throw new ArgumentOutOfRangeException(nameof(textArea.DocumentManager.ArrangingType), textArea.DocumentManager.ArrangingType, "the arrangingtype is not validate");
            }
        }

        private static ISelection SelectByControlShiftRight(TextArea textArea)
        {
            switch (textArea.DocumentManager.ArrangingType)
            {
                case ArrangingType.Horizontal: return SelectRightByWord(textArea);
                case ArrangingType.Vertical: return SelectUpByLine(textArea);
                case ArrangingType.Mongolian: return SelectDownByLine(textArea);

                default: throw new ArgumentOutOfRangeException(nameof(textArea.DocumentManager.ArrangingType), textArea.DocumentManager.ArrangingType, "the arrangingtype is not validate");
            }
        }

        /// <summary>
        /// Only the Vertical and Mongolian cases differ from SelectByShiftUp, stepping back a word;
        /// Horizontal gives the same line move.
        /// </summary>
        private static ISelection SelectByControlShiftUp(TextArea textArea)
        {
            switch (textArea.DocumentManager.ArrangingType)
            {
                case ArrangingType.Horizontal: return SelectUpByLine(textArea);
                case ArrangingType.Vertical:
                case ArrangingType.Mongolian: return SelectLeftByWord(textArea);

                default: throw new ArgumentOutOfRangeException(nameof(textArea.DocumentManager.ArrangingType), textArea.DocumentManager.ArrangingType, "the arrangingtype is not validate");
            }
        }

        private static ISelection SelectByControlShiftDown(TextArea textArea)
        {
            switch (textArea.DocumentManager.ArrangingType)
            {
                case ArrangingType.Horizontal: return SelectDownByLine(textArea);
                case ArrangingType.Vertical:
                case ArrangingType.Mongolian: return SelectRightByWord(textArea);

                default: throw new ArgumentOutOfRangeException(nameof(textArea.DocumentManager.ArrangingType), textArea.DocumentManager.ArrangingType, "the arrangingtype is not validate");
            }
        }

        /// <summary>
        /// Ignores the current caret and selection: the anchor is CaretOffset.Default and the other
        /// end is the document-end offset, so repeated calls give the same range.
        /// </summary>
        internal static ISelection SelectAll(TextArea textArea) => SelectAll(textArea.DocumentManager);
        internal static ISelection SelectAll(DocumentManager documentManager)
            => new Selection(CaretOffset.Default, GetDocumentEndCaretOffset(documentManager));

        internal static ISelection SelectLeftByCharacter(TextArea textArea)
        {
            var caretOffset = CaretNavigationHelper.GetPrevCharacterCaretOffset(textArea);
            return new Selection(GetStartOffset(textArea), caretOffset);
        }

        internal static ISelection SelectRightByCharacter(TextArea textArea)
        {
            var caretOffset = CaretNavigationHelper.GetNextCharacterCaretOffset(textArea);
            return new Selection(GetStartOffset(textArea), caretOffset);
        }

        /// <summary>
        /// Moves the caret end of the selection one word toward the document head. The anchor is
        /// the selection's behind edge unless the caret sits on that edge, in which case it flips
        /// to the front edge. Example: front 5, behind 10, caret 10 gives anchor 5 and a caret
        /// before 10; with caret 5 the anchor stays 10 and the range grows leftward.
        /// </summary>
        internal static ISelection SelectLeftByWord(TextArea textArea)
        {
            var originSelection = textArea.DocumentManager.Selection;
            var originCaretOffset = textArea.DocumentManager.CaretInfo.CurrentCaretOffset;
            //如果没有选择的话，那么就从 currentCaretOffset 开始；否则从指定的方向的边缘的 offset 开始
            var originFrontOffset = originSelection.IsEmpty ? originCaretOffset : originSelection.FrontOffset;
            var originBehindOffset = originSelection.IsEmpty ? originCaretOffset : originSelection.BehindOffset;

            //如果已经处于头部，那么就不进行处理了
            if (textArea.DocumentManager.CaretInfo.CurrentCaretOffset.Offset == -1)
            {
                return originSelection;
            }

            // The text searched is offsets 0 through the caret offset; for caret 7 that is
            // GetText(0, 8), offsets 0 to 7.
            var caretOffset = CaretNavigationHelper.GetPrevWordOffset(textArea.DocumentManager.CharsManager.GetText(0, originCaretOffset.Offset + 1), originCaretOffset);
            // The Offset assignment below is made on this clone rather than on originBehindOffset
            // itself.
            var currentSelectionBehindOffset = originBehindOffset.Clone();
            if (originCaretOffset.Offset == originBehindOffset.Offset)
            {
                currentSelectionBehindOffset.Offset = originFrontOffset.Offset;
            }

            // Both ends pass through UpdateCaretOffsetIsAtParagraphStart before the Selection is
            // built, anchor first and moved caret second.
            return new Selection(
                TextHelperInner.UpdateCaretOffsetIsAtParagraphStart(textArea.DocumentManager, currentSelectionBehindOffset),
                TextHelperInner.UpdateCaretOffsetIsAtParagraphStart(textArea.DocumentManager, caretOffset));
        }

        /// <summary>
        /// Mirror of SelectLeftByWord toward the document end: the anchor defaults to the front
        /// edge and flips to the behind edge only when the caret is on the front edge.
        /// </summary>
        internal static ISelection SelectRightByWord(TextArea textArea)
        {
            var originSelection = textArea.DocumentManager.Selection;
            var originCaretOffset = textArea.DocumentManager.CaretInfo.CurrentCaretOffset;
            //如果没有选择的话，那么就从 currentCaretOffset 开始；否则从指定的方向的边缘的 offset 开始
            var originFrontOffset = originSelection.IsEmpty ? originCaretOffset : originSelection.FrontOffset;
            var currentSelectionBehindOffset = originSelection.IsEmpty ? originCaretOffset : originSelection.BehindOffset;

            //如果已经处于csm的末尾，那么就不进行处理了
            if (originCaretOffset.Offset + 1 == textArea.DocumentManager.CharsManager.CharCount)
            {
                return originSelection;
            }

            // The text searched starts just after the caret and runs to the end: with CharCount 20
            // and caret 4 it is GetText(5, 15), offsets 5 to 19.
            var caretOffset = CaretNavigationHelper.GetNextWordOffset(
                textArea.DocumentManager.CharsManager.GetText(originCaretOffset.Offset + 1, textArea.DocumentManager.CharsManager.CharCount - 1 - originCaretOffset.Offset),
                originCaretOffset);

            var originSelectionFrontOffset = originFrontOffset.Clone();
            if (originCaretOffset.Offset == originFrontOffset.Offset)
            {
                originSelectionFrontOffset.Offset = currentSelectionBehindOffset.Offset;
            }

            return new Selection(
                TextHelperInner.UpdateCaretOffsetIsAtParagraphStart(textArea.DocumentManager, originSelectionFrontOffset),
                TextHelperInner.UpdateCaretOffsetIsAtParagraphStart(textArea.DocumentManager, caretOffset));
        }

        internal static ISelection SelectUpByLine(TextArea textArea)
        {
            // The anchor from GetStartOffset is kept, so repeated calls grow or shrink one range
            // instead of restarting at the caret.
            var caretOffset = CaretNavigationHelper.GetPrevLineCaretOffset(textArea, true);
            return new Selection(GetStartOffset(textArea), caretOffset);
        }

        internal static ISelection SelectDownByLine(TextArea textArea)
        {
            var caretOffset = CaretNavigationHelper.GetNextLineCaretOffset(textArea, true);
            return new Selection(GetStartOffset(textArea), caretOffset);
        }

        internal static ISelection SelectToLineStart(TextArea textArea)
        {
            var caretOffset = CaretNavigationHelper.GetLineStartCaretOffset(textArea);
            return new Selection(GetStartOffset(textArea), caretOffset);
        }

        internal static ISelection SelectToLineEnd(TextArea textArea)
        {
            var caretOffset = CaretNavigationHelper.GetLineEndCaretOffset(textArea);
            return new Selection(GetStartOffset(textArea), caretOffset);
        }

        internal static ISelection SelectToDocumentStart(TextArea textArea)
        {
            //为了符合 sel 的预期，当光标移到开头和要选择到开头时，最好异能的参数一致
            var caretOffset = CaretOffset.Default;
            // Uses the same CaretOffset.Default that SelectAll uses as its start.
            return new Selection(GetStartOffset(textArea), caretOffset);
        }

        internal static ISelection SelectToDocumentEnd(TextArea textArea)
        {
            return new Selection(GetStartOffset(textArea), GetDocumentEndCaretOffset(textArea));
        }

        /// <summary>
        /// Anchor for the non-word workers: the existing selection's StartOffset when something is
        /// selected, otherwise the caret, so a fresh selection begins where the caret stands.
        /// </summary>
        private static CaretOffset GetStartOffset(TextArea textArea)
        {
            var originSelection = textArea.DocumentManager.Selection;
            var originCaretOffset = textArea.DocumentManager.CaretInfo.CurrentCaretOffset;
            return !originSelection.IsEmpty ? originSelection.StartOffset : originCaretOffset;
        }

        private static CaretOffset GetDocumentEndCaretOffset(TextArea textArea) => GetDocumentEndCaretOffset(textArea.DocumentManager);

        /// <summary>
        /// The end caret sits after the last character at CharCount - 1 and is flagged as a
        /// paragraph start only when the last paragraph in ParagraphTree has zero length, as when
        /// the document ends with an empty paragraph. Last() throws if ParagraphTree holds no
        /// paragraphs.
        /// </summary>
        private static CaretOffset GetDocumentEndCaretOffset(DocumentManager documentManager) =>
            new CaretOffset
            {
                IsAtLineStart = false,
                Offset = documentManager.CharsManager.CharCount - 1,
                IsAtParagraphStart = documentManager.CharsManager.ParagraphTree.Last().Length == 0
            };
    }
}
