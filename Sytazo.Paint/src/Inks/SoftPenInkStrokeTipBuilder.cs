/*
 * Builds a tapered pen tip by holding recent points in a queue and reshaping their pressure as
 * points arrive. Each new point enters at a tenth of its pressure, and up to eight points behind
 * it are scaled back up a step, so pressure rises away from the tip. When 16 points are queued,
 * the oldest eight are released as a finished segment plus a copy of the next queued point, while
 * the points still queued form the current tip.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 软笔钢笔的墨迹的笔锋类。
/// </summary>
public class SoftPenInkStrokeTipBuilder : DynamicRenderer.InkStrokeTipBuilder
{
    private StylusPointQueue? _pointQueue;
    private StylusPointCollection? _cachedCollection;

    /// <inheritdoc />
    public override StylusPointCollection? AddPoint(StylusPoint stylusPoint, int timestamp = -1)
    {
        _pointQueue ??= new StylusPointQueue(18);
        // Example: a point at pressure 0.5 enters at 0.05; over the next eight additions the loop
        // takes it to 0.0833, 0.1, 0.172, 0.217, 0.278, 0.333, 0.4 and back to 0.5, capped at 1.
        stylusPoint.PressureFactor /= Ratio(9);
        StylusPointQueue queue = _pointQueue;
        // The index stays at 1 or above, so the head of the queue is never rescaled.
        for (int i = 1; i <= 8 && queue.Count - i >= 1; // 每添加新点都对前八个点做校正
             i++)
        {
            StylusPoint p = queue[queue.Count - i];
            float pressureFactor = p.PressureFactor / Ratio(9 - i) * Ratio(10 - i);
            p.PressureFactor = Math.Min(pressureFactor, 1.0f);
            queue[queue.Count - i] = p;
        }

        StylusPointCollection? temp = null;
        if (queue.Count == 16)
        {
            temp = new StylusPointCollection(stylusPoint.Description);

            // 换头
            StylusPoint a = queue.Dequeue();
            StylusPoint b = queue.Dequeue();
            if (a.PressureFactor < b.PressureFactor)
            {
                a.PressureFactor = b.PressureFactor; // 不然换头会很不舒服
            }

            temp.Add(a);
            temp.Add(b);

            for (int _ = 2; _ < 8; _++)
            {
                temp.Add(queue.Dequeue());
            }

            // 换尾
            StylusPoint c = queue[0];
            // c stays in the queue, so each segment ends where the next begins, at the last
            // emitted pressure.
            c.PressureFactor = temp[^1].PressureFactor;
            temp.Add(c);
        }

        queue.Enqueue(stylusPoint);
        return temp;
    }

    /// <inheritdoc />
    public override StylusPointCollection? StrokeTipCollection
    {
        get
        {
            if (_pointQueue is null || _pointQueue.Count == 0) return null;
            _cachedCollection ??= new StylusPointCollection(_pointQueue[0].Description, 18);
            StylusPointCollection collection = _cachedCollection;
            _pointQueue.CopyToStylusPointCollection(collection);
            return collection;
        }
    }

    /// <inheritdoc />
    public override void Redraw()
    {
        if (_pointQueue is null || _pointQueue.Count == 0) return;
        base.Redraw();
    }

    /// <summary>
    /// 计算比率。
    /// </summary>
    /// <param name="level">级别。</param>
    /// <returns>比率。</returns>
    protected float Ratio(int level)
    {
        if (level == 1)
            return 1.0f;
        if (level == 2)
            return 1.25f;
        if (level == 3)
            return 1.5f;
        if (level == 4)
            return 1.8f;
        if (level == 5)
            return 2.3f;
        if (level == 6)
            return 2.9f;
        if (level == 9)
            return 10.0f;
        return level - 2.0f;
    }
}
