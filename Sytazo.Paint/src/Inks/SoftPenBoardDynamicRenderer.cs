/*
 * Board renderer that draws like the hard pen but builds stroke tips with
 * SoftPenInkStrokeTipBuilder.
 */
using System.Windows;

namespace Sytazo.Paint.Inks;

public class SoftPenBoardDynamicRenderer : HardPenBoardDynamicRenderer
{
    public SoftPenBoardDynamicRenderer(InkCanvas inkCanvas) : base(inkCanvas)
    {

    }

    public override InkStrokeTipBuilder GetInkStrokeTipBuilder()
    {
        return new SoftPenInkStrokeTipBuilder();
    }
}
