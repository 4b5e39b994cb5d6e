/*
 * Merges lists of rectangles into fewer ones and builds an underline adorner. OptimizeRects first
 * joins consecutive rects that share a top edge, then joins consecutive results that share both
 * left and right edges, so the input order decides what merges. GetUIElementContainer passes one
 * empty-geometry character, the effect arguments and underline render data to TextEffectFactory,
 * then wraps the returned containers in a new UIElementContainer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Render;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
    public static class TextEditorHelper
    {
        public static List<Rect> OptimizeRects(List<Rect> rects)
        {
            // A list of zero or one rect comes back as the same instance; otherwise a new list is
            // built. Example: (0,0,10,20), (10,0,10,20) and (0,20,20,20) merge horizontally into
            // (0,0,20,20) and (0,20,20,20), then vertically into (0,0,20,40).
            return rects.Count <= 1 ? rects : VerticalOptimizeRects(HorizontalOptimizeRects(rects));
        }

        /// <summary>
        /// 优化一次水平上的Rect
        /// </summary>
        private static List<Rect> HorizontalOptimizeRects(List<Rect> rects)
        {
            if (rects.Count <= 1)
            {
                return rects;
            }

            var resultRects = new List<Rect>();
            var top = rects.First().Top;
            var lastIndex = 0;
            for (var i = 1; i < rects.Count; i++)
            {
                // A different Top ends the current row, and the row becomes the union of only its
                // first and last rects.
                if (!(Math.Abs(rects[i].Top - top) < double.Epsilon))
                {
                    resultRects.Add(Rect.Union(rects[lastIndex], rects[i - 1]));
                    lastIndex = i;
                    top = rects[i].Top;
                }
            }
            // The loop never closes the last row, so it is added here.
            resultRects.Add(Rect.Union(rects[lastIndex], rects[rects.Count - 1]));
            return resultRects;
        }

        /// <summary>
        /// 优化一次垂直方向上的
        /// </summary>
        private static List<Rect> VerticalOptimizeRects(List<Rect> rects)
        {
            if (rects.Count <= 1)
            {
                return rects;
            }

            var results = new List<Rect>();
            var left = rects.First().Left;
            var right = rects.First().Right;
            var lastIndex = 0;
            for (var i = 1; i < rects.Count; i++)
            {
                // A rect extends the vertical run only when both Left and Right match; with a
                // double.Epsilon tolerance this is effectively exact equality.
                if (Math.Abs(rects[i].Left - left) < double.Epsilon && Math.Abs(rects[i].Right - right) < double.Epsilon)
                {
                    continue;
                }
                results.Add(Rect.Union(rects[lastIndex], rects[i - 1]));
                lastIndex = i;
                left = rects[i].Left;
                right = rects[i].Right;
            }
            results.Add(Rect.Union(rects[lastIndex], rects[rects.Count - 1]));
            return results;
        }

        /// <summary>
        /// 构建用于绘制下划线的装饰器元素
        /// </summary>
        /// <param name="underlineBounds">下划线的边界大小</param>
        /// <param name="effectArgs">下划线属性</param>
        /// <param name="foreground">绘制的颜色</param>
        public static UIElementContainer GetUIElementContainer(Rect underlineBounds, EffectArgsCollection effectArgs, Brush foreground)
        {
            var adornerContainer = new UIElementContainer(false);
            var containers = TextEffectFactory.GetTextEffectContainers(new List<TextCharVisual>
            {
                new TextCharVisual
                {
                    TextGeometry = Geometry.Empty,
                    Direction = CharFlowDirection.Neutral
                },
            },
            effectArgs,
            DrawType.Underline,
            new UnderlineRenderData
            {
                DashStyle = DashStyles.Solid,
                Foreground = foreground,
                UnderlineBounds = underlineBounds
            }, underlineBounds.Bottom, ArrangingType.Horizontal);

            adornerContainer.AddChildren(containers);
            return adornerContainer;
        }
    }
}
