/*
 * Holds the state every aligner shares: a threshold in slide coordinates, and one integer-precise
 * conversion factory used by every subclass. Callers run Prepair first. It checks its arguments,
 * derives the threshold from the slide's settings and content scale, then hands off to the
 * PrepairCore hook. The Align overloads are called after that, and by default they return a result
 * built from empty SingleAlignResult values on both axes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Features.Mathematics;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Features;

/*作唯一对齐器的抽象类*/
public abstract class AlignerBase
{
    /// <summary>
    /// Backing store for AlignThreshold; it stays 0 until Prepair runs.
    /// </summary>
    private double alignThreshold;

    protected const double AlignTolerance = 0.0625;

    /// <summary>
    /// 表示要对齐的阈值。
    /// </summary>
    /// <remarks>
    /// 阈值为当前设置中的对齐阈值除以画布的缩放系数。
    /// </remarks>
    protected internal double AlignThreshold
    {
        get => alignThreshold;
        set => alignThreshold = value;
    }

    /// <summary>
    /// A single static instance is shared by all aligners, so the precise coordinates they produce
    /// come from the same factory and can be compared directly.
    /// </summary>
    private static readonly IntegerPreciseDoubleFactory preciseFactory = new(16);
    /// <summary>
    /// 表示一个用于转换整数精度浮点数的工厂。
    /// </summary>
    protected internal static IntegerPreciseDoubleFactory PreciseFactory => preciseFactory;

    /// <summary>
    /// 在对齐前根据当前的黑板场景计算预先计算对齐偏移。
    /// </summary>
    /// <param name="slide">传入的黑板场景</param>
    /// <param name="staticElements">不参与操作的静态图形</param>
    /// <param name="operatingElements">参与操作的图形</param>
    public void Prepair([NotNull] Slide slide, [NotNull] ICollection<Element> staticElements, [NotNull] ICollection<Element> operatingElements)
    {
        if (slide is null) throw new ArgumentNullException(nameof(slide));
        if (staticElements is null) throw new ArgumentNullException(nameof(staticElements));
        if (operatingElements is null) throw new ArgumentNullException(nameof(operatingElements));

        // Dividing by the content scale keeps the snap distance in slide units; a setting of 8 at
        // scale 2 gives a threshold of 4.
        AlignThreshold = slide.GetSettings<ThresholdBoardSettings>().AlignThreshold / Board.GetContentScale(slide);
        // Runs after the threshold is set, so subclasses can rely on it while precomputing.
        PrepairCore(slide, staticElements, operatingElements);
    }

    /// <summary>
    /// 在对齐前根据当前的黑板场景计算预先计算对齐偏移。
    /// </summary>
    /// <param name="slide">传入的黑板场景。</param>
    /// <param name="staticElements">不参与操作的静态图形。</param>
    /// <param name="operatingElements">参与操作的图形。</param>
    protected virtual void PrepairCore([NotNull] Slide slide, [NotNull] ICollection<Element> staticElements, [NotNull] ICollection<Element> operatingElements)
    {
    }

    /// <summary>
    /// 匹配一个点或矩形到对应的引导线。
    /// </summary>
    /// <param name="bounds">矩形</param>
    /// <param name="point">坐标点</param>
    /// <returns>对齐结果</returns>
    public virtual AlignResult Align(Rect bounds, Point point)
    {
        return new AlignResult(new SingleAlignResult(), new SingleAlignResult());
    }

    /// <summary>
    /// 匹配一个矩形到对应的边界引导线。
    /// </summary>
    /// <param name="bounds">矩形</param>
    /// <returns> 对齐结果 </returns>
    public virtual AlignResult Align(Rect bounds)
    {
        return new AlignResult(new SingleAlignResult(), new SingleAlignResult());
    }
}
