/*
 * Board-input writing mode whose canvas, when created, gets a
 * SoftPenInputFromBoardDynamicRenderer.
 */
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks;

public class SoftPenInputFromBoardWritingMode : HardPenInputFromBoardWritingMode
{
    public SoftPenInputFromBoardWritingMode()
    {
    }

    protected SoftPenInputFromBoardWritingMode(ModeSettings modeSettings)
        : base(modeSettings)
    {
    }

    protected override HardPenInputFromBoardDynamicRenderer GetDynamicRenderer(InkCanvas inkCanvas)
    {
        return new SoftPenInputFromBoardDynamicRenderer(inkCanvas);
    }
}
