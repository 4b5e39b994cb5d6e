/*
 * Hard-pen board mode whose only change is using the soft-pen renderer, seeded with the mode's
 * current board-to-content matrix.
 */
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks;
public class SoftPenBoardWritingMode : HardPenBoardWritingMode
{
    protected override DynamicRenderer GetDynamicRenderer(InkCanvas inkCanvas)
    {
        return new SoftPenBoardDynamicRenderer(inkCanvas)
        {
            TransformFromBoard = TransformFromBoard
        };
    }
}
