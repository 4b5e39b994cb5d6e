/*
 * Translates a requested caret movement into a new caret position for a text area, returning it
 * without moving the caret. GetNewCaretOffset dispatches on the move kind. The arrow-key handlers
 * first remap the key using the document's arranging type and the current paragraph's flow
 * direction, then delegate to the character, word, line, line-edge or document-edge calculators.
 * Those calculators read the current caret and selection from the document manager, use the
 * paragraph tree for character offsets and the render manager's laid-out paragraphs and lines for
 * wrapping and positions. They return a CaretOffset whose IsAtParagraphStart and IsAtLineStart
 * flags separate positions that share an offset. Crossing a paragraph boundary by character
 * changes the offset by two rather than one.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Editing;
using Sytazo.Windows.TextEditorPlus.Render;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
    /// <summary>
    /// The caret navigation helper.
    /// </summary>
    public static class CaretNavigationHelper
    {
        /// <summary>
        /// Character class matching one punctuation or whitespace character; the '|' inside the
        /// brackets is matched literally, so it also counts as a separator. Word navigation treats
        /// any match as a word boundary.
        /// </summary>
        private const string punctuationAndEmptySpaceRegex = @"[\p{P}|\s]";

        /// <summary>
        /// Gets the new caret offset.
        /// </summary>
        /// <param name="textArea">The text area.</param>
        /// <param name="caretMoveType">Type of the caret move.</param>
        public static CaretOffset GetNewCaretOffset(TextArea textArea, CaretMoveType caretMoveType)
        {
            // The arrow kinds and their Control forms are visual and get remapped by layout; the
            // ...By... kinds and the edge kinds are logical and go straight to their calculators.
            // Unlisted values fall through to CaretOffset.Default, the same value
            // GetDocumentStartCaretOffset returns.
            switch (caretMoveType)
            {
                case CaretMoveType.Left:
                    return GetLeftCaretOffset(textArea);
                case CaretMoveType.Right:
                    return GetRightCaretOffset(textArea);
                case CaretMoveType.Up:
                    return GetUpCaretOffset(textArea);
                case CaretMoveType.Down:
                    return GetDownCaretOffset(textArea);
                case CaretMoveType.ControlLeft:
                    return GetCtrlLeftCaretOffset(textArea);
                case CaretMoveType.ControlRight:
                    return GetCtrlRightCaretOffset(textArea);
                case CaretMoveType.ControlUp:
                    return GetCtrlUpCaretOffset(textArea);
                case CaretMoveType.ControlDown:
                    return GetCtrlDownCaretOffset(textArea);
                case CaretMoveType.LeftByCharacter:
                    return GetPrevCharacterCaretOffset(textArea);
                case CaretMoveType.RightByCharacter:
                    return GetNextCharacterCaretOffset(textArea);
                case CaretMoveType.LeftByWord:
                    return GetPrevWordCaretOffset(textArea);
                case CaretMoveType.RightByWord:
                    return GetNextWordCaretOffset(textArea);
                case CaretMoveType.UpByLine:
                    return GetPrevLineCaretOffset(textArea);
                case CaretMoveType.DownByLine:
                    return GetNextLineCaretOffset(textArea);
                case CaretMoveType.LineStart:
                    return GetLineStartCaretOffset(textArea);
                case CaretMoveType.LineEnd:
                    return GetLineEndCaretOffset(textArea);
                case CaretMoveType.DocumentStart:
                    return GetDocumentStartCaretOffset(textArea);
                case CaretMoveType.DocumentEnd:
                    return GetDocumentEndCaretOffset(textArea);
                default:
                    return CaretOffset.Default;
            }
        }

        /// <summary>
        /// Gets the left caret offset.
        /// </summary>
        /// <param name="textArea">The text area.</param>
        private static CaretOffset GetLeftCaretOffset(TextArea textArea)
        {
            // Horizontally, Left steps back a character in left-to-right paragraphs and forward in
            // right-to-left ones. In the two vertical layouts lines sit side by side: Vertical
            // treats the next line as lying to the left, Mongolian treats it as lying to the
            // right.
            switch (textArea.DocumentManager.ArrangingType)
            {
                case ArrangingType.Horizontal:
                    return !IsCurrentParagraphDirectionRightToLeft(textArea)
                        ? GetPrevCharacterCaretOffset(textArea)
                        : GetNextCharacterCaretOffset(textArea);
                case ArrangingType.Vertical:
                    return GetNextLineCaretOffset(textArea);
                case ArrangingType.Mongolian:
                    return GetPrevLineCaretOffset(textArea);
                default:
                    // Any other ArrangingType value is rejected with an exception rather than
                    // mapped to a default move.
                    throw new ArgumentOutOfRangeException("ArrangingType", textArea.DocumentManager.ArrangingType,
                        "the arrangingType is not validate");
            }
        }

        /// <summary>
        /// Gets the right caret offset.
        /// </summary>
        /// <param name="textArea">The text area.</param>
        private static CaretOffset GetRightCaretOffset(TextArea textArea)
        {
            // Mirror of GetLeftCaretOffset: every branch picks the opposite direction.
            switch (textArea.DocumentManager.ArrangingType)
            {
                case ArrangingType.Horizontal:
                    return !IsCurrentParagraphDirectionRightToLeft(textArea)
                        ? GetNextCharacterCaretOffset(textArea)
                        : GetPrevCharacterCaretOffset(textArea);
                case ArrangingType.Vertical:
                    return GetPrevLineCaretOffset(textArea);
                case ArrangingType.Mongolian:
                    return GetNextLineCaretOffset(textArea);
                default:
                    throw new ArgumentOutOfRangeException("ArrangingType", textArea.DocumentManager.ArrangingType,
                        "the arrangingType is not validate");
            }
        }

        /// <summary>
        /// Gets the up caret offset.
        /// </summary>
        /// <param name="textArea">The text area.</param>
        private static CaretOffset GetUpCaretOffset(TextArea textArea)
        {
            // Horizontally Up is a line change; in both vertical layouts characters run top to
            // bottom, so Up steps back one character, or forward in a right-to-left paragraph.
            switch (textArea.DocumentManager.ArrangingType)
            {
                case ArrangingType.Horizontal:
                    return GetPrevLineCaretOffset(textArea);
                case ArrangingType.Vertical:
                case ArrangingType.Mongolian:
                    return !IsCurrentParagraphDirectionRightToLeft(textArea)
                        ? GetPrevCharacterCaretOffset(textArea)
                        : GetNextCharacterCaretOffset(textArea);
                default:
                    throw new ArgumentOutOfRangeException("ArrangingType", textArea.DocumentManager.ArrangingType,
                        "the arrangingType is not validate");
            }
        }

        /// <summary>
        /// Gets the down caret offset.
        /// </summary>
        /// <param name="textArea">The text area.</param>
        private static CaretOffset GetDownCaretOffset(TextArea textArea)
        {
            // Mirror of GetUpCaretOffset: every branch picks the opposite direction.
            switch (textArea.DocumentManager.ArrangingType)
            {
                case ArrangingType.Horizontal:
                    return GetNextLineCaretOffset(textArea);
                case ArrangingType.Vertical:
                case ArrangingType.Mongolian:
                    return !IsCurrentParagraphDirectionRightToLeft(textArea)
                        ? GetNextCharacterCaretOffset(textArea)
                        : GetPrevCharacterCaretOffset(textArea);
                default:
                    throw new ArgumentOutOfRangeException("ArrangingType", textArea.DocumentManager.ArrangingType,
                        "the arrangingType is not validate");
            }
        }

        /// <summary>
        /// Gets the control left caret offset.
        /// </summary>
        /// <param name="textArea">The text area.</param>
        private static CaretOffset GetCtrlLeftCaretOffset(TextArea textArea)
        {
            // Word jumps along a row only happen horizontally; in vertical layouts Ctrl+Left
            // returns the unchanged caret, and word movement goes through Ctrl+Up and Ctrl+Down
            // instead.
            if (textArea.DocumentManager.ArrangingType != ArrangingType.Horizontal)
                return textArea.DocumentManager.CaretInfo.CurrentCaretOffset;
            return !IsCurrentParagraphDirectionRightToLeft(textArea)
                ? GetPrevWordCaretOffset(textArea)
                : GetNextWordCaretOffset(textArea);
        }

        /// <summary>
        /// Gets the control right caret offset.
        /// </summary>
        /// <param name="textArea">The text area.</param>
        private static CaretOffset GetCtrlRightCaretOffset(TextArea textArea)
        {
            if (textArea.DocumentManager.ArrangingType != ArrangingType.Horizontal)
                return textArea.DocumentManager.CaretInfo.CurrentCaretOffset;
            return !IsCurrentParagraphDirectionRightToLeft(textArea)
                ? GetNextWordCaretOffset(textArea)
                : GetPrevWordCaretOffset(textArea);
        }

        /// <summary>
        /// Gets the control up caret offset.
        /// </summary>
        /// <param name="textArea">The text area.</param>
        private static CaretOffset GetCtrlUpCaretOffset(TextArea textArea)
        {
            // Vertical counterpart of Ctrl+Left/Right: text runs downward, so Ctrl+Up goes to the
            // previous word (next word in a right-to-left paragraph); in horizontal layout the
            // caret stays put.
            switch (textArea.DocumentManager.ArrangingType)
            {
                case ArrangingType.Vertical:
                case ArrangingType.Mongolian:
                    return !IsCurrentParagraphDirectionRightToLeft(textArea)
                        ? GetPrevWordCaretOffset(textArea)
                        : GetNextWordCaretOffset(textArea);
                default:
                    return textArea.DocumentManager.CaretInfo.CurrentCaretOffset;
            }
        }

        /// <summary>
        /// Gets the control down caret offset.
        /// </summary>
        /// <param name="textArea">The text area.</param>
        private static CaretOffset GetCtrlDownCaretOffset(TextArea textArea)
        {
            // Mirror of GetCtrlUpCaretOffset.
            switch (textArea.DocumentManager.ArrangingType)
            {
                case ArrangingType.Vertical:
                case ArrangingType.Mongolian:
                    return !IsCurrentParagraphDirectionRightToLeft(textArea)
                        ? GetNextWordCaretOffset(textArea)
                        : GetPrevWordCaretOffset(textArea);
                default:
                    return textArea.DocumentManager.CaretInfo.CurrentCaretOffset;
            }
        }

        /// <summary>
        /// Gets the line start caret offset.
        /// </summary>
        /// <param name="textArea">The text area.</param>
        internal static CaretOffset GetLineStartCaretOffset(TextArea textArea)
        {
            var documentManager = textArea.DocumentManager;
            // The render paragraph and line containing the caret decide which visual line is
            // meant, so in a wrapped paragraph the target is the start of the current wrapped
            // line, not of the paragraph.
            var paragraph = textArea.RenderManager.GetParagraphByCaretOffset(documentManager.CaretInfo.CurrentCaretOffset);
            var line = paragraph.GetLineRenderDataByCaretOffset(documentManager.CaretInfo.CurrentCaretOffset);
            var lineIndex = paragraph.GetLineIndex(line);

            CaretOffset result = default;
            if (lineIndex == 0)
            {
                result.IsAtParagraphStart = true;
            }
            else
            {
                result.IsAtLineStart = true;
            }

            // The caret offset is one below the paragraph-relative start of the line added to the
            // paragraph's StartOffset, matching the +1 used elsewhere to turn caret offsets into
            // document offsets. Example: StartOffset 20 and a line at paragraph offset 8 give 27;
            // the first line (offset 0) gives 19.
            result.Offset = paragraph.ParagraphNode.StartOffset - 1 + paragraph.GetParagraphOffset(line);

            return result;
        }

        /// <summary>
        /// Gets the line end caret offset.
        /// </summary>
        /// <param name="textArea">The text area.</param>
        internal static CaretOffset GetLineEndCaretOffset(TextArea textArea)
        {
            var documentManager = textArea.DocumentManager;
            var paragraph = textArea.RenderManager.GetParagraphByCaretOffset(documentManager.CaretInfo.CurrentCaretOffset);

            // An empty paragraph has no characters to move past, so the current caret is returned
            // unchanged.
            if (paragraph.ParagraphNode.Length == 0)
            {
                return documentManager.CaretInfo.CurrentCaretOffset;
            }

            var line = paragraph.GetLineRenderDataByCaretOffset(documentManager.CaretInfo.CurrentCaretOffset);
            var lineIndex = paragraph.GetLineIndex(line);

            CaretOffset result = default;
            // On the paragraph's last line the end is the paragraph's end. On a wrapped line it is
            // after the line's last character visual, with no flag set, which keeps it apart from
            // the next line's flagged start. Example: StartOffset 20, line offset 8, six visuals
            // give 20 + 8 + 6 − 1 = 33.
            if (lineIndex == paragraph.LineRenderData.Count - 1)
            {
                result.Offset = paragraph.ParagraphNode.EndOffset - 1;
            }
            else
            {
                result.Offset = paragraph.ParagraphNode.StartOffset + paragraph.Lines[lineIndex].LineProperty.ParagraphOffset + line.CharVisualsCount - 1;
            }

            return result;
        }

        /// <summary>
        /// Gets the document start caret offset.
        /// </summary>
        /// <param name="textArea">The text area.</param>
        internal static CaretOffset GetDocumentStartCaretOffset(TextArea textArea)
        {
            // CaretOffset.Default serves as the document start in this class; the word searches
            // also fall back to it.
            return CaretOffset.Default;
        }

        /// <summary>
        /// Gets the document end caret offset.
        /// </summary>
        /// <param name="textArea">The text area.</param>
        internal static CaretOffset GetDocumentEndCaretOffset(TextArea textArea)
        {
            // The last character index, CharCount − 1, is the end caret position.
            var result = new CaretOffset()
            {
                Offset = textArea.DocumentManager.CharsManager.CharCount - 1
            };

            // When the final paragraph is empty, the end position is also that paragraph's start,
            // and the flag records this.
            if (textArea.DocumentManager.CharsManager.ParagraphTree.Last().Length == 0)
            {
                result.IsAtParagraphStart = true;
            }

            return result;
        }

        /// <summary>
        /// Gets the previous character caret offset.
        /// </summary>
        /// <param name="textArea">The text area.</param>
        internal static CaretOffset GetPrevCharacterCaretOffset(TextArea textArea)
        {
            var documentManager = textArea.DocumentManager;
            // With a selection and no Shift held, the caret collapses to the selection's front
            // instead of stepping; with Shift held it steps normally. Keyboard.Modifiers is read
            // at call time, so the result depends on the keys currently held.
            if (!documentManager.Selection.IsEmpty && Keyboard.Modifiers.HasFlag(ModifierKeys.Shift) == false)
            {
                return documentManager.Selection.FrontOffset;
            }

            var currentCaretOffset = documentManager.CaretInfo.CurrentCaretOffset;
            // Adding one turns the caret offset into the document offset of the character after
            // the caret, which locates the paragraph the caret sits in.
            var currentParagray =
                documentManager.CharsManager.ParagraphTree.GetParagraphNodeByDocumentOffset((DocumentOffset)(currentCaretOffset.Offset + 1));

            CaretOffset result = new CaretOffset
            {
                IsAtParagraphStart = false
            };

            // From a paragraph start the step is two, crossing the paragraph separator in one
            // move; the result never goes below -1. Example: caret 11 flagged at paragraph start
            // gives 9; a plain caret 0 gives -1.
            var prevIndex = Math.Max(-1, currentCaretOffset.Offset - (currentCaretOffset.IsAtParagraphStart ? 2 : 1));
            // The new position is a paragraph start if it lands just before the current
            // paragraph's first character, or if it leaves a paragraph start into an empty
            // previous paragraph, whose start and end coincide.
            if (prevIndex == currentParagray.StartOffset - 1 ||
                (currentCaretOffset.IsAtParagraphStart  
                 && currentParagray.PreviousNode != null && currentParagray.PreviousNode.Length == 0))
            {
                result.IsAtParagraphStart = true;
            }

            // The line is looked up from the current caret, not the new one, so the test below
            // asks whether the step landed at the start of the line the caret was on.
            var paragraph = textArea.RenderManager.GetParagraphByParagraphNumber(currentParagray.ParagraphNumber);
            var line = paragraph.GetLineRenderDataByCaretOffset(currentCaretOffset);

            // IsAtLineStart expects a paragraph-relative offset. Setting the flag keeps the caret
            // at the start of the wrapped line instead of at the end of the line above, which
            // shares that offset.
            if (IsAtLineStart(paragraph, line, prevIndex - currentParagray.StartOffset))
            {
                result.IsAtLineStart = true;
            }

            result.Offset = prevIndex;

            return result;
        }

        /// <summary>
        /// Gets the next character caret offset.
        /// </summary>
        /// <param name="textArea">The text area.</param>
        internal static CaretOffset GetNextCharacterCaretOffset(TextArea textArea)
        {
            var documentManager = textArea.DocumentManager;
            // Same collapse as GetPrevCharacterCaretOffset, but to the selection's far end.
            if (!documentManager.Selection.IsEmpty && Keyboard.Modifiers.HasFlag(ModifierKeys.Shift) == false)
            {
                return documentManager.Selection.BehindOffset;
            }
            var renderManager = textArea.RenderManager;
            var currentCaretOffset = documentManager.CaretInfo.CurrentCaretOffset;
            var currentParagray =
                documentManager.CharsManager.ParagraphTree.GetParagraphNodeByDocumentOffset((DocumentOffset)(currentCaretOffset.Offset + 1));

            CaretOffset result = new CaretOffset
            {
                IsAtParagraphStart = false
            };

            // 更新CaretOffset
            var nextIndex = currentCaretOffset.Offset + 1;

            // Leaving the last character of a paragraph jumps over the separator to the next
            // paragraph's start, two steps instead of one. Example: EndOffset 10 and caret 9 give
            // 11 flagged as a paragraph start. In the last paragraph nothing extra is added.
            if ((currentCaretOffset.Offset == currentParagray.EndOffset - 1))
            {
                if (currentParagray.NextNode != null)
                {
                    nextIndex++;
                    result.IsAtParagraphStart = true;
                }
            }

            // An empty last paragraph keeps the paragraph-start flag, because the clamp below
            // leaves the caret where it is.
            if (currentParagray.NextNode == null && currentParagray.Length == 0)
            {
                result.IsAtParagraphStart = true;
            }

            // Clamp to the last caret position so that moving forward at the document end does not
            // run past it.
            nextIndex = Math.Min(nextIndex, documentManager.CharsManager.CharCount - 1);

            var paragraph = renderManager.GetParagraphByParagraphNumber(currentParagray.ParagraphNumber);
            var line = paragraph.GetLineRenderDataByCaretOffset(currentCaretOffset);

            // When the new offset is the last character of a wrapped, non-final line, the result
            // is flagged IsAtLineStart, the same flag GetPrevCharacterCaretOffset sets for a
            // wrapped line's start. Example: a line at paragraph offset 5 with length 4 matches
            // offset 8.
            if (IsAtLineEnd(paragraph, line, nextIndex - currentParagray.StartOffset))
            {
                result.IsAtLineStart = true;
            }

            result.Offset = nextIndex;

            return result;
        }

        /// <summary>
        /// Gets the previous word caret offset.
        /// </summary>
        /// <param name="textArea">The text area.</param>
        internal static CaretOffset GetPrevWordCaretOffset(TextArea textArea)
        {
            var currentOffset = textArea.DocumentManager.CaretInfo.CurrentCaretOffset;
            // Passes all text before the caret, Offset + 1 characters from the document start, so
            // the backward search never looks past the caret.
            return GetPrevWordOffset(textArea.DocumentManager.CharsManager.GetText(0, currentOffset.Offset + 1), currentOffset);
        }

        /// <summary>
        /// Gets the next word caret offset.
        /// </summary>
        /// <param name="textArea">The text area.</param>
        internal static CaretOffset GetNextWordCaretOffset(TextArea textArea)
        {
            var currentOffset = textArea.DocumentManager.CaretInfo.CurrentCaretOffset;
            // Passes all text after the caret: from Offset + 1 through the last character,
            // CharCount − 1 − Offset characters.
            return GetNextWordOffset(textArea.DocumentManager.CharsManager.GetText(currentOffset.Offset + 1, textArea.DocumentManager.CharsManager.CharCount - 1 - currentOffset.Offset), currentOffset);
        }

        /// <summary>
        /// Gets the previous line caret offset.
        /// </summary>
        /// <param name="textArea">The text area.</param>
        /// <param name="isSelection">是否为选择</param>
        internal static CaretOffset GetPrevLineCaretOffset(TextArea textArea, bool isSelection = false)
        {
            var documentManager = textArea.DocumentManager;
            var renderManager = textArea.RenderManager;
            var currentCaretOffset = documentManager.CaretInfo.CurrentCaretOffset;
            var currentParagraph = renderManager.GetParagraphByCaretOffset(currentCaretOffset);
            var currentLine = currentParagraph.GetLineRenderDataByCaretOffset(currentCaretOffset);
            var currentLineIndex = currentParagraph.GetLineIndex(currentLine);

            ParagraphBase targetParagraph = currentParagraph;
            LineRenderData targetLine;
            // On a paragraph's first line the target is the last line of the previous paragraph;
            // paragraph number 1 means there is no paragraph above.
            if (currentLineIndex == 0)
            {
                var count = currentParagraph.ParagraphNode.ParagraphNumber;
                if (count == 1)
                {
                    // On the document's first line, a selecting move goes to the document start,
                    // while a plain move leaves the caret unchanged.
                    return isSelection ? CaretOffset.Default : currentCaretOffset;
                }
                targetParagraph = renderManager.GetParagraphByParagraphNumber(--count);
                targetLine = targetParagraph.LineRenderData.Last();
            }
            else
            {
                targetLine = targetParagraph.LineRenderData[currentLineIndex - 1];
            }

            // The target is resolved by position rather than by offset, so the caret keeps its
            // visual x (or y in vertical layouts) across lines of different lengths.
            return CalcTargetCaret(textArea, currentParagraph, targetParagraph, targetLine);
        }

        /// <summary>
        /// Gets the next line caret offset.
        /// </summary>
        /// <param name="textArea">The text area.</param>
        /// <param name="isSelection">是否为选择</param>
        internal static CaretOffset GetNextLineCaretOffset(TextArea textArea, bool isSelection = false)
        {
            var documentManager = textArea.DocumentManager;
            var renderManager = textArea.RenderManager;
            var currentCaretOffset = documentManager.CaretInfo.CurrentCaretOffset;
            var currentParagraph = renderManager.GetParagraphByCaretOffset(currentCaretOffset);
            var currentLine = currentParagraph.GetLineRenderDataByCaretOffset(currentCaretOffset);
            var currentLineIndex = currentParagraph.GetLineIndex(currentLine);

            ParagraphBase targetParagraph = currentParagraph;
            LineRenderData targetLine;
            // Inside a wrapped paragraph take the next line; after its last line move to the first
            // line of the next paragraph.
            if (currentLineIndex < targetParagraph.LineRenderData.Count - 1)
            {
                targetLine = targetParagraph.LineRenderData[currentLineIndex + 1];
            }
            else
            {
                if (currentParagraph.ParagraphNode.NextNode == null)
                {
                    // On the document's last line, a selecting move goes to the document end
                    // (CharCount − 1), while a plain move keeps the caret.
                    return isSelection ? new CaretOffset
                    {
                        Offset = documentManager.CharsManager.CharCount - 1
                    } : currentCaretOffset;
                }
                var count = currentParagraph.ParagraphNode.ParagraphNumber;
                targetParagraph = renderManager.GetParagraphByParagraphNumber(++count);
                targetLine = targetParagraph.LineRenderData.First();
            }
            return CalcTargetCaret(textArea, currentParagraph, targetParagraph, targetLine);
        }

        /// <summary>
        /// Gets the prev word offset.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="currentOffset">The current offset.</param>
        internal static CaretOffset GetPrevWordOffset(string text, CaretOffset currentOffset)
        {
            // RightToLeft makes Match return the separator nearest the end of the text, which is
            // the one nearest the caret.
            Regex rx = new Regex(punctuationAndEmptySpaceRegex, RegexOptions.RightToLeft);
            var charToFind = rx.Match(text).ToString();
            if (string.IsNullOrEmpty(charToFind) == false)
            {
                // Searches for the matched text again with an ordinal comparison; the result
                // is used as the index of the separator.
                var before = text.LastIndexOf(charToFind, StringComparison.Ordinal);

                // From a paragraph start other than the document start the minimum step is two,
                // matching the separator skip in GetPrevCharacterCaretOffset; otherwise it is one.
                var currentOffsetInIndex = currentOffset.IsAtParagraphStart
                                           && currentOffset.Offset != CaretOffset.Default.Offset
                    ? currentOffset.Offset - 2
                    : currentOffset.Offset - 1;

                // The smaller of the separator index and the one-step position wins, so the caret
                // moves back at least one step even right after a separator. Example: "ab cd" with
                // caret 4 gives 2 and 3, result 2, just before 'c'. "ab " with caret 2 gives 2 and
                // 1, result 1.
                var targetAbsoluteOffset = new CaretOffset
                {
                    Offset = Math.Min(before, currentOffsetInIndex)
                };

                // Below zero there is nothing earlier to stop at, so the result is the document
                // start.
                if (targetAbsoluteOffset.Offset < 0)
                {
                    return CaretOffset.Default;
                }

                // If the character at the target index is a newline, the caret lands at the start
                // of the paragraph that follows it.
                if (targetAbsoluteOffset.Offset < text.Length)
                {
                    targetAbsoluteOffset.IsAtParagraphStart = text[targetAbsoluteOffset.Offset].Equals('\n');
                }

                return targetAbsoluteOffset;
            }

            // With no separator before the caret, the word run reaches back to the document start.
            return CaretOffset.Default;
        }

        /// <summary>
        /// Gets the next word offset.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="currentOffset">The current offset.</param>
        internal static CaretOffset GetNextWordOffset(string text, CaretOffset currentOffset)
        {
            // Text beginning with a CR-LF pair means the caret is at a paragraph end and the move
            // crosses into the next paragraph.
            var result = new CaretOffset { IsAtParagraphStart = text.StartsWith("\r\n") };
            Regex rx = new Regex(punctuationAndEmptySpaceRegex);
            var match = rx.Match(text);
            if (string.IsNullOrEmpty(match.ToString()) == false)
            {
                // Finds the first separator after the caret; the step is at least one, or two when
                // crossing the CR-LF pair. Example: "ab cd ef" with caret 2 leaves "cd ef", whose
                // separator sits at index 2, so the result is 4, just before the second space.
                var relativeIndex = text.IndexOf(match.ToString(), StringComparison.Ordinal);
                var indexOffset = text.StartsWith("\r\n") ? 2 : 1;
                result.Offset = currentOffset.Offset + Math.Max(indexOffset, relativeIndex);
            }
            else
            {
                // With no separator after the caret, jump to the end of the text, which is
                // CharCount − 1.
                result.Offset = currentOffset.Offset + text.Length;
            }

            return result;
        }

        /// <summary>
        /// 当前的偏移量是否在行尾
        /// </summary>
        /// <param name="paragraph"></param>
        /// <param name="line"></param>
        /// <param name="offset">在段落里的偏移量</param>
        /// <returns></returns>
        private static bool IsAtLineEnd(ParagraphBase paragraph, LineRenderData line, int offset)
        {
            // True only for a line other than the paragraph's last when offset equals that line's
            // final character index, ParagraphOffset − 1 + Length. The last line is excluded, so
            // the paragraph's end is never flagged here.
            var lineIndex = paragraph.GetLineIndex(line);
            var lineProperty = paragraph.Lines[lineIndex].LineProperty;
            return lineIndex != (paragraph.LineRenderData.Count - 1) && (lineProperty.ParagraphOffset - 1 + lineProperty.Length) == offset;
        }

        /// <summary>
        /// 当前的偏移量是否在行首
        /// </summary>
        /// <param name="paragraph"></param>
        /// <param name="line"></param>
        /// <param name="offset">在段落里的偏移量</param>
        /// <returns></returns>
        private static bool IsAtLineStart(ParagraphBase paragraph, LineRenderData line, int offset)
        {
            // True only for a line other than the first when offset is one below its first
            // character's paragraph offset; the first line's start is the paragraph start, which
            // has its own flag.
            var lineIndex = paragraph.GetLineIndex(line);
            var lineProperty = paragraph.Lines[lineIndex].LineProperty;
            return lineIndex != 0 && (lineProperty.ParagraphOffset - 1) == offset;
        }

        /// <summary>
        /// 根据当前光标位置、当前段落及目标段落及对应的目标行计算目标光标位置
        /// </summary>
        /// <param name="textArea">The text area.</param>
        /// <param name="currentParagraph">The current paragraph.</param>
        /// <param name="targetParagraph">The target paragraph.</param>
        /// <param name="targetLine">The target line.</param>
        private static CaretOffset CalcTargetCaret(TextArea textArea, ParagraphBase currentParagraph, ParagraphBase targetParagraph, LineRenderData targetLine)
        {
            double x, y;
            var documentManager = textArea.DocumentManager;
            var currentCaretOffset = documentManager.CaretInfo.CurrentCaretOffset;
            // Horizontally, lines stack vertically, so the caret's x is kept and the target line's
            // middle becomes y. In vertical layouts the axes swap: the target line's middle
            // becomes x and the caret's current y is kept.
            if (textArea.DocumentManager.ArrangingType.Equals(ArrangingType.Horizontal))
            {
                x = currentParagraph.GetVisualXPositionByCaretOffset(currentCaretOffset);
                y = targetParagraph.GetLineParagraphYPosition(targetLine, LineVisualYPosition.LineMiddle);
            }
            else
            {
                x = targetParagraph.GetLineParagraphYPosition(targetLine, LineVisualYPosition.LineMiddle);
                y = currentParagraph.GetVisualYPositionByCaretOffset(currentCaretOffset);
            }

            // Hit-testing the target paragraph at that point yields the new caret offset.
            return targetParagraph.GetCaretOffsetByParagraphPosition(new Point(x, y));
        }

        /// <summary>
        /// 当前段落方向是否是从右到左
        /// </summary>
        /// <param name="textArea">The text area.</param>
        private static bool IsCurrentParagraphDirectionRightToLeft(TextArea textArea)
        {
            // The direction comes from the PropertyManager's current paragraph property, not from
            // the render paragraph looked up elsewhere in this class.
            return textArea.DocumentManager.PropertyManager.CurrentParagraphProperty.Direction ==
                   FlowDirection.RightToLeft;
        }
    }
}
