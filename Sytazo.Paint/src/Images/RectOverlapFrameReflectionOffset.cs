/*
 * Grows a bounds rectangle up and to the left by offsets computed from a fixed angle of π/30 (6°).
 * The horizontal offset uses half the height and the vertical offset uses half the width.
 * Zero-size bounds and any exception, which is logged, return the bounds unchanged.
 */
using System;
using System.Windows;
using Sytazo.IO;

namespace Sytazo.Paint.Images;

internal class RectOverlapFrameReflectionOffset : IBoundsOffsetController
{
    public Rect Adjust(Rect bounds, object tag)
    {
        try
        {
            if (bounds.Size == new Size(0, 0))
            {
                return bounds;
            }
            var oldSize = bounds.Size;
            var location = bounds.Location;
            const double angle = Math.PI / 30;
            var oldHeight = oldSize.Height * 0.5;
            var oldWidth = oldSize.Width * 0.5;
            var offsetX = CalcOffset(angle, oldHeight);
            var offsetY = CalcOffset(angle, oldWidth);
            location = new Point(location.X - offsetX, location.Y - offsetY);
            // The size grows by the same amount the location moves, so the right and bottom edges
            // stay where they were.
            return new Rect(location, new Size(oldSize.Width + offsetX, oldSize.Height + offsetY));
        }
        catch (Exception e)
        {
            Log.Error("Adjust RectOverlapFrameReflectionOffset Error", e);
            return bounds;
        }
    }

    /// <summary>
    /// 计算偏移量
    /// </summary>
    /// <param name="angle"></param>
    /// <param name="length"></param>
    private double CalcOffset(double angle, double length)
    {
        // This equals length·sin(angle) − 10·(1 − cos(angle)). At 6° a length of 50 gives about
        // 5.17, and a length of 0 gives about −0.05.
        return (10 / Math.Tan(angle) + length) * Math.Sin(angle) - 10;
    }
}
