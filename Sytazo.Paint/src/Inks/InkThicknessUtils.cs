/*
 * Gives the factor for scaling ink thickness on a slide whose size differs from the board default.
 * It returns 1 for the default size and otherwise the larger of the width and height ratios, e.g.
 * 2 for a slide twice as wide and 1.5 times as tall.
 */
using System;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 墨迹粗细的工具类
/// </summary>
public static class InkThicknessUtils
{
    /// <summary>
    /// 得到页面墨迹缩放的比率
    /// 非标准页面的墨迹粗细需要进行适配
    /// </summary>
    /// <param name="slide"></param>
    /// <returns></returns>
    public static double GetInkThicknessScaleForNormalize(Slide slide)
    {
        var standardWidth = Board.DefaultSlideSize.Width;
        var standardHeight = Board.DefaultSlideSize.Height;
        if (slide.Width == standardWidth && slide.Height == standardHeight)
        {
            return 1;
        }

        var xScale = slide.Width / standardWidth;
        var yScale = slide.Height / standardHeight;
        return Math.Max(xScale, yScale);
    }
}
