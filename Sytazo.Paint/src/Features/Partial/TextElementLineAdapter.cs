/*
 * Produces one rectangle per hard line of a TextElement's text editor, separated by "\r\n". It
 * walks the document one editor line at a time and grows the current rectangle from that line's
 * run bounds. At each "\r\n", or at the end of the text, it closes the rectangle at the smallest
 * run corner, shifted by TransformToTextElement. Finally every rectangle is stretched to start at
 * 0 along its line axis, and the list is returned with a layout direction taken from the editor's
 * arranging type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Paint.Features.Elements.Texts;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Partial;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Features.Partial;

public class TextElementLineAdapter : ElementLineAdapter
{
    private  readonly Type _elementType = typeof(TextElement);

    /// <summary>
    /// 获取布局数据。
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentException"></exception>
    public override ElementPartialData GetPartCollection(Element element)
    {
        // Anything other than a TextElement throws ArgumentException.
        if (element is not TextElement textElement)
        {
            throw new ArgumentException($"element isn't {nameof(TextElement)}!");
        }

        var textEditor = textElement.TextEditor;
        // 遍历字符串
        var position = 0;

        var rects = new List<Rect>();
        // Stays TopToBottom for any arranging type not listed in the switch.
        var direction = LayoutDirection.TopToBottom;
        switch (textEditor.ArrangingType)
        {
            case Windows.TextEditorPlus.Document.ArrangingType.Horizontal:
                direction = LayoutDirection.TopToBottom;
                break;
            case Windows.TextEditorPlus.Document.ArrangingType.VerticalLeftToRight:
                direction = LayoutDirection.LeftToRight;
                break;
            case Windows.TextEditorPlus.Document.ArrangingType.VerticalRightToLeft:
                direction = LayoutDirection.RightToLeft;
                break;
        }

        // In horizontal text, sum holds the widest line and maxWHeight the total of line heights.
        // In vertical text the roles swap: sum adds up column widths and maxWHeight keeps the
        // tallest.
        var sum = 0d;
        var maxWHeight = 0d;

        // Starts at MaxValue so the first line's minimum always replaces it; it then tracks the
        // top-left corner of all runs in the current hard line.
        var textRect = new Point(double.MaxValue, double.MaxValue);
        while (textEditor.CharCount > position)
        {
            var linePropertyByDocumentOffset = textEditor.GetLinePropertyByDocumentOffset(position);
            // An empty line advances two characters without touching the running totals, so a hard
            // line with no text adds no rectangle.
            if (linePropertyByDocumentOffset.Length <= 0)
            {
                position = position + 2;
                continue;
            }

            // Run bounds cover the segment from position for the line's length; position is then
            // moved past it.
            var runBoundsBySegment = textEditor.GetRunBoundsBySegment(new Windows.TextEditorPlus.Document.SimpleSegment(position, linePropertyByDocumentOffset.Length));
            
            position = position + linePropertyByDocumentOffset.Length;

            
            var minx = runBoundsBySegment.Min(o => o.X);
            var miny = runBoundsBySegment.Min(o => o.Y);
            textRect.X = minx < textRect.X ? minx : textRect.X;
            textRect.Y = miny < textRect.Y ? miny : textRect.Y;
            if (textEditor.ArrangingType == Windows.TextEditorPlus.Document.ArrangingType.Horizontal)
            {
                var wsum = runBoundsBySegment.Sum(o => o.Width);
                if (wsum > sum)
                {
                    sum = wsum;
                }

                maxWHeight += runBoundsBySegment.Max(o => o.Height);
            }
            else
            {
                var sumHeight = runBoundsBySegment.Sum(o => o.Height);
                if (sumHeight > maxWHeight)
                {
                    maxWHeight = sumHeight;
                }

                sum = sum + runBoundsBySegment.Max(o => o.Width);
            }


            // After each editor line, a following "\r\n" closes the current rectangle, skips the
            // pair and resets the totals. If no "\r\n" follows, the totals keep growing across
            // wrapped lines.
            if (position + 2 <= textEditor.Text.Length)
            {
                if (textEditor.Text.Substring(position, 2) == "\r\n")
                {
                    position = position + 2;
                    var loca = this.TransformToTextElement(textElement, textRect);
                    rects.Add(new Rect() { Width = sum, Height = maxWHeight, Location = loca });
                    sum = 0d;
                    maxWHeight = 0;
                    textRect = new Point(double.MaxValue, double.MaxValue);
                }
            }
            else if (position == textEditor.Text.Length)
            {
                var loca = this.TransformToTextElement(textElement, textRect);
                rects.Add(new Rect() { Width = sum, Height = maxWHeight, Location = loca });
            }
        }

        if (textEditor.ArrangingType == Windows.TextEditorPlus.Document.ArrangingType.Horizontal)
        {
            // Moves the left edge to 0 and keeps the right edge. Example: X 15 and Width 80 become
            // X 0 and Width 95.
            var fina = rects.Select(rect =>
            {
                var t = rect;
                t.Width = rect.Width + rect.X;
                t.X = 0;
                return t;
            }).ToList();
            return new ElementPartialData(direction, fina);
        }
        else
        {
            // The same in vertical text, but on Y: Y 10 and Height 40 become Y 0 and Height 50.
            var fina = rects.Select(rect =>
            {
                var t = rect;
                t.Height = rect.Height + rect.Y;
                t.Y = 0;
                return t;
            }).ToList();
            return new ElementPartialData(direction, fina);
        }
    }


    
    /// <summary>
    /// Takes the editor's offset inside the element and rotates it by the element's Rotation about
    /// half the element's size, which is its center in its own coordinates; the result is added to
    /// the point. Example: bounds 100x50 give the center (50,25). With offset (0,0) and rotation 0
    /// the point is unchanged; with rotation 90 it is shifted by (25,75).
    /// </summary>
    private Point TransformToTextElement(TextElement element, Point point)
    {
        // 获取TextEditor相对于TextElement的坐标偏移量
        var offset = element.TextEditor.TranslatePoint(new Point(), element);
        // 所选区域在TextEditor内的中心坐标(相对与TextEditor)
        var center = Geometry2D.Center(element.Bounds);
        var originalCenter = new Point(center.X - element.Bounds.X, center.Y - element.Bounds.Y);
        // 所选区域经过旋转的中心坐标
        var rotatedOriginalCenter = this.RotatePoint(originalCenter, offset, element.Rotation);
        // 最终相对Textelement坐标, rotatedOriginalCenter避免offset的影响

        return new Point(point.X + rotatedOriginalCenter.X, point.Y + rotatedOriginalCenter.Y);
    }

    
    /// <summary>
    /// Rotates point about center by angle in degrees. Example: point (60,25), center (50,25), 90
    /// degrees: X = 10·0 + 0·1 + 50 = 50 and Y = -10·1 + 0 + 25 = 15, giving (50,15).
    /// </summary>
    private Point RotatePoint(Point center, Point point, double angle)
    {
        var res = new Point();
        var angleHude = angle * Math.PI / 180.0; //弧度
        res.X = ((point.X - center.X) * Math.Cos(angleHude)) + (point.Y - center.Y) * Math.Sin(angleHude) + center.X;
        res.Y = -(point.X - center.X) * Math.Sin(angleHude) + ((point.Y - center.Y) * Math.Cos(angleHude)) + center.Y;
        return res;
    }

    /// <summary>
    /// Reports TextElement as the element type this adapter serves, matching the type check in
    /// GetPartCollection.
    /// </summary>
    public override Type ElementType => this._elementType;
}
