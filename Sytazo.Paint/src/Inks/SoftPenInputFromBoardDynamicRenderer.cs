/*
 * Board-input dynamic renderer that builds its stroke tips with SoftPenInkStrokeTipBuilder.
 */
namespace Sytazo.Paint.Inks;

public class SoftPenInputFromBoardDynamicRenderer : HardPenInputFromBoardDynamicRenderer
{
    public SoftPenInputFromBoardDynamicRenderer(InkCanvas inkCanvas) : base(inkCanvas)
    {
    }

    public override InkStrokeTipBuilder GetInkStrokeTipBuilder()
    {
        return new SoftPenInkStrokeTipBuilder();
    }
}
