/*
 * Hard-pen writing mode variant whose only change is drawing live strokes with the soft-pen
 * tapered renderer.
 */
namespace Sytazo.Paint.Inks;

/// <summary>
/// 软笔书写模式。
/// </summary>
public class SoftPenSlideWritingMode : HardPenSlideWritingMode, IPenMode
{
    /// <inheritdoc />
    protected override DynamicRenderer GetDynamicRenderer(InkCanvas inkCanvas)
    {
        return new SoftPenSlideDynamicRenderer(inkCanvas);
    }
}
