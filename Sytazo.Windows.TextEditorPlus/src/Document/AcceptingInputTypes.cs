/*
 * Flags for the kinds of characters input may accept. Each base value has its own bit, so values
 * combine with bitwise OR.
 */
using System;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    [Flags]
    public enum AcceptingInputTypes
    {
        Number = 0b1,
        LowerLetters = 0b10000,
        UpperLetters = 0b100000000,
        Letters = LowerLetters | UpperLetters,

        Hanzi = 0b10000000000000000,

        NewLine = 0b100000000000000000000,
        Blank = 0b1000000000000000000000000,
        English = Blank | Letters,
        /// <summary>
        /// Letters appears both directly and inside English; OR ignores the repeat, so All is every
        /// base flag set.
        /// </summary>
        All = Number | Letters | NewLine | English | Hanzi
    }
}
