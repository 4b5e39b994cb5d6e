using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 表示笔迹的可视化对象。
/// </summary>
public class StrokeVisual : DrawingVisual
{
    private Stroke _stroke;
    private readonly DrawingAttributes _drawingAttributes;

    /// <summary>
    /// 初始化 <see cref="StrokeVisual"/> 的新实例。
    /// </summary>
    public StrokeVisual() : this(new DrawingAttributes())
    {
    }

    /// <summary>
    /// 使用指定的笔绘属性初始化 <see cref="StrokeVisual"/> 的新实例。
    /// </summary>
    /// <param name="drawingAttributes">笔绘属性。</param>
    public StrokeVisual(DrawingAttributes drawingAttributes)
    {
        _drawingAttributes = drawingAttributes;
    }

    /// <summary>
    /// 获取笔迹中的点的个数。
    /// </summary>
    public int PointCount => this.Stroke?.StylusPoints.Count ?? 0;

    /// <summary>
    /// 获取或设置被包装的笔迹。
    /// </summary>
    public Stroke Stroke
    {
        get => _stroke;
        set => _stroke = value;
    }

    /// <summary>
    /// 将点添加到笔迹中。
    /// </summary>
    /// <param name="point">点。</param>
    public void Add(StylusPoint point)
    {
        if (this.Stroke is null)
        {
            var pointCollection = new StylusPointCollection { point };
            // A Stroke cannot be built from an empty point collection, so the first point creates
            // the stroke and later points are appended to it.
            this.Stroke = new Stroke(pointCollection)
            {
                DrawingAttributes = _drawingAttributes
            };
        }
        else
        {
            this.Stroke.StylusPoints.Add(point);
        }
    }

    /// <summary>
    /// 将给定的笔迹的从 <paramref name="offset"/> 开始的指定个数的点同步至当前笔迹。
    /// </summary>
    /// <param name="stroke">指定的笔迹。</param>
    /// <param name="count">从指定笔迹中添加的点。</param>
    /// <param name="offset">偏移量。</param>
    public void SyncPoints(Stroke stroke, int count, int offset)
    {
        // Walks backward from the last point, overwriting each point with the source point that
        // sits offset places further from the source's end. Example: 3 points here, offset 1, 6 in
        // the source: indices 2, 1, 0 take source 4, 3, 2.
        for (var i = 1; this.Stroke.StylusPoints.Count - i >= 0 && stroke.StylusPoints.Count - i - offset >= 0; i++)
        {
            this.Stroke.StylusPoints[this.Stroke.StylusPoints.Count - i] =
                stroke.StylusPoints[stroke.StylusPoints.Count - i - offset];
        }
    }

    /// <summary>
    /// 重新绘制笔迹。
    /// </summary>
    public void Redraw()
    {
        // RenderOpen replaces the previous drawing, and disposing the context commits it. Add must
        // have run at least once so Stroke is set.
        using var dc = RenderOpen();
        this.Stroke.Draw(dc);
    }
}
