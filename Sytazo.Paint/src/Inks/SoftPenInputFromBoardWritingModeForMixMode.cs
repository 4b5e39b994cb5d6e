/*
 * Writing mode that builds the mix-mode renderer for the current board, so eraser-gesture touches
 * are not drawn as live ink.
 */
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks
{
    public class SoftPenInputFromBoardWritingModeForMixMode : SoftPenInputFromBoardWritingMode
    {
        protected override HardPenInputFromBoardDynamicRenderer GetDynamicRenderer(InkCanvas inkCanvas)
            => new SoftPenInputFromBoardForMixModeDynamicRenderer(inkCanvas, GetBoard());
    }
}
