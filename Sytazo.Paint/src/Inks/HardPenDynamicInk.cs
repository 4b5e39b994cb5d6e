/*
 * Draws a hard-pen stroke while it is being written, spreading the stroke over several visuals
 * instead of one. Each point goes into the full point list and into the current segment visual.
 * When a segment already holds SegmentPointCount points, it is closed and a new visual is started.
 * The partial segment is redrawn only on the stroke's last point.
 */
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using Sytazo.Paint.Settings;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 硬笔书写动态笔迹
/// </summary>
public class HardPenDynamicInk : SegmentedRenderingDynamicInk
{
    /// <summary>
    /// 初始化硬笔动态笔迹
    /// </summary>
    public HardPenDynamicInk(UIElement adornedElement, InkBoardSettings state)
        : this(adornedElement, CreateDrawingAttributes(state))
    {
    }

    /// <summary>
    /// 初始化硬笔动态笔迹
    /// </summary>
    public HardPenDynamicInk(UIElement adornedElement, DrawingAttributes drawingAttributes)
        : base(adornedElement, drawingAttributes)
    {
        // Segments hold 20 points. The 21st point closes the segment, and the next visual starts
        // from that same point.
        SegmentPointCount = 20;
    }

    /// <summary>
    /// 添加笔迹点
    /// </summary>
    /// <param name="point">点</param>
    /// <param name="isLastPoint">是否最后一个点</param>
    protected override void OnAppendPoint(StylusPoint point, bool isLastPoint)
    {
        // The incoming point is added here to the full segment, which is then redrawn. Below, the
        // same point is added again after CreateNewVisual, so one segment ends on the point the
        // next one receives and the two join without a gap.
        if (CurrentStrokeVisual.PointCount == SegmentPointCount)
        {
            // 绘制当前笔迹
            CurrentStrokeVisual.Add(point);
            CurrentStrokeVisual.Redraw();

            // 创建视觉对象
            CreateNewVisual();
        }

        Points.Add(point);
        CurrentStrokeVisual.Add(point);

        // Points in the middle of a segment are only added, not redrawn. Only a full segment
        // (above) or the final point triggers Redraw.
        if (isLastPoint)
            CurrentStrokeVisual.Redraw();

        base.OnAppendPoint(point, isLastPoint);
    }
}
