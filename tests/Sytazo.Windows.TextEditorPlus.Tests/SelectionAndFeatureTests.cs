/*
 * Tests Selection's ordering of its carets, composite feature flags, CaretOffset equality and
 * input filtering by accepted input type.
 */
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Utils;
using Xunit;

namespace Sytazo.Windows.TextEditorPlus.Tests
{
    public class SelectionAndFeatureTests
    {
        [Fact]
        public void Selection_SegmentStartsAfterTheFrontCaretWhicheverWayItWasDragged()
        {
            // carets after char 1 and after char 4 select chars 2, 3 and 4
            var backwards = new Selection(new CaretOffset { Offset = 4 }, new CaretOffset { Offset = 1 });

            // The carets at 1 and 4 sit after chars 1 and 4, so the segment starts at 2 and covers
            // 3 chars.
            var segment = backwards.ToSegment();

            Assert.Equal(2, segment.StartOffset);
            Assert.Equal(3, segment.Length);
            // FrontOffset is the smaller caret even though it was passed second.
            Assert.Equal(1, backwards.FrontOffset.Offset);
            Assert.Equal(4, backwards.BehindOffset.Offset);
            Assert.False(backwards.IsEmpty);
        }

        [Fact]
        public void Features_ReadOnlyEditorKeepsSelectionWhenEditIsTakenAway()
        {
            // Cloned so that removing and adding parts does not change the shared static feature.
            var feature = Features.FullReadOnlyFeature.Clone();

            feature.Exclusive(Features.EditReadOnlyFeature);
            feature.Inclusive(Features.SelectReadOnlyFeature);

            Assert.True(feature.HasFeature(Features.SelectReadOnlyFeature));
            Assert.False(feature.HasFeature(Features.EditTextReadOnlyFeature));
            // a composite feature is present only when all its parts are
            Assert.False(feature.HasFeature(Features.EditReadOnlyFeature));
            Assert.True(feature.HasFeature(Features.CcpReadOnlyFeature));
        }

        [Fact]
        public void CaretOffset_EqualityOperatorIgnoresParagraphStartButEqualsDoesNot()
        {
            var inParagraph = new CaretOffset { Offset = 5, IsAtLineStart = true };
            var atParagraphStart = new CaretOffset { Offset = 5, IsAtParagraphStart = true };

            // == and Equals disagree on these two carets, so a collection using Equals keeps both
            // while == treats them as one.
            Assert.True(inParagraph == atParagraphStart);
            Assert.False(inParagraph.Equals(atParagraphStart));
            // A negative offset counts as being at a line start.
            Assert.True(new CaretOffset { Offset = -1 }.IsAtLineStart);
        }

        [Fact]
        public void AcceptingInputTypes_PunctuationPassesWithEnglishButNotWithUpperCaseLettersAlone()
        {
            // English accepts letters, spaces and punctuation, while UpperLetters rejects the "!"
            // in "ABC!".
            Assert.True(TextUtilities.IsValidInputByAcceptingInputType(AcceptingInputTypes.English, "Ab, cd!"));
            Assert.True(TextUtilities.IsValidInputByAcceptingInputType(AcceptingInputTypes.UpperLetters, "ABC"));
            Assert.False(TextUtilities.IsValidInputByAcceptingInputType(AcceptingInputTypes.UpperLetters, "ABC!"));
        }
    }
}
