using System;
using Sytazo.EasiNote.Foundation.Attributes;
using Sytazo.EasiNote.Foundation.Interface;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks;
using Sytazo.Paint.Inks.Highlighter;
using Sytazo.Paint.Inks.InkRecognizerWinRT;

namespace Sytazo.Start
{
    /// <summary>
    /// "Pen": Sytazo.Paint's pens for the main board, one instance of each (a pen mode belongs to one board). The soft pen is
    /// the one the board starts writing with; the shape pen recognises nothing with the ink-analysis stand-in.
    /// </summary>
    [UtilitiesExport(typeof(PenUtilities), Type = UtilitiesType.Painting)]
    public class PenUtilities : UtilitiesBase
    {
        private static readonly (string Key, Lazy<Mode> Mode)[] Pens =
        {
            (nameof(SoftPenInputFromBoardWritingMode), new Lazy<Mode>(() => new SoftPenInputFromBoardWritingMode())),
            (nameof(HardPenInputFromBoardWritingMode), new Lazy<Mode>(() => new HardPenInputFromBoardWritingMode())),
            (nameof(HighlighterWritingMode), new Lazy<Mode>(() => new HighlighterWritingMode())),
            (nameof(MagicPenMode), new Lazy<Mode>(() => new MagicPenMode())),
            (nameof(FastCreateShapeInkRecognizerMode), new Lazy<Mode>(() => new FastCreateShapeInkRecognizerMode())),
        };

        /// <summary>
        /// Sytazo.Paint's soft pen, as its DefaultDesktopBoardModesProvider makes it.
        /// </summary>
        internal static Mode SoftPen => Pens[0].Mode.Value;

        protected override void OnStartUp()
        {
            BoardTools.ShowModes(Pens);
        }
    }
}
