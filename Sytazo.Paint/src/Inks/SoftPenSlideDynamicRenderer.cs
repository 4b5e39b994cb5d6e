namespace Sytazo.Paint.Inks;

/// <summary>
/// 软笔滑动交互的墨迹呈现器。
/// </summary>
public class SoftPenSlideDynamicRenderer : DynamicRenderer
{
    /// <summary>
    /// 实例化 <see cref="SoftPenSlideDynamicRenderer"/>。
    /// </summary>
    public SoftPenSlideDynamicRenderer(InkCanvas inkCanvas) : base(inkCanvas)
    {
    }

    /// <inheritdoc />
    public override InkStrokeTipBuilder GetInkStrokeTipBuilder()
    {
        // Each call returns a new builder, so queued points are never shared between builders.
        return new SoftPenInkStrokeTipBuilder();
    }
}
