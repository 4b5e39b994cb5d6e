/*
 * Draws a border inside a WPF element: OnRender fills the whole area, pushes pixel-snapping
 * guidelines, then calls one routine per edge that tiles that edge's image along its side. Each
 * edge routine walks its side one tile at a time. It builds a frozen ImageBrush whose viewbox is
 * cropped to the length still left, and gives the first tile a diagonal corner cut. Once at most
 * two tiles remain, it draws one last full tile and then two shapes clipped along a shared
 * diagonal. Both GetTriangleGeometry overloads build their shapes through CreatePathGemetry. Every
 * property setter calls InvalidateVisual, so any change leads to a fresh OnRender pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Images
{
    /// <summary>
    /// Draws a border from four edge images tiled along each side over a background fill, cutting
    /// the tile at each start corner along a diagonal.
    /// </summary>
    public class TiledBrushImage : FrameworkElement
    {
        /// <summary>
        /// Backing fields for the properties below; OnRender and the edge routines read them only
        /// through those properties.
        /// </summary>
        private ImageSource leftIamge;

        private ImageSource topIamge;

        private ImageSource rightIamge;

        private ImageSource bottomIamge;

        private Brush background;

        /// <summary>
        /// 左方图片
        /// </summary>
        public ImageSource LeftIamge
        {
            get => leftIamge;
            // The setter accepts any value, null included; only the constructor rejects null
            // images.
            set { leftIamge = value; InvalidateVisual(); }
        }

        /// <summary>
        /// 上方图片
        /// </summary>
        public ImageSource TopIamge
        {
            get => topIamge;
            set { topIamge = value; InvalidateVisual(); }
        }

        /// <summary>
        /// 右方图片
        /// </summary>
        public ImageSource RightIamge
        {
            get => rightIamge;
            set { rightIamge = value; InvalidateVisual(); }
        }

        /// <summary>
        /// 下方图片
        /// </summary>
        public ImageSource BottomIamge
        {
            get => bottomIamge;
            set { bottomIamge = value; InvalidateVisual(); }
        }

        /// <summary>
        /// 中间背景
        /// </summary>
        public Brush Background
        {
            get => background;
            // A null Background is allowed here: DrawRectangle with neither brush nor pen draws
            // nothing, which leaves only the transparent fill.
            set { background = value; InvalidateVisual(); }
        }
        
        /// <summary>
        /// All four edge images are required because rendering reads their sizes with no null
        /// checks; the background is optional.
        /// </summary>
        public TiledBrushImage(ImageSource leftIamge, 
            ImageSource topIamge, ImageSource rightIamge, 
            ImageSource bottomIamge)
        {
            // Assigning through the properties rather than the fields also calls InvalidateVisual
            // once for each image.
            LeftIamge = leftIamge ?? throw new ArgumentNullException(nameof(leftIamge));
            TopIamge = topIamge ?? throw new ArgumentNullException(nameof(topIamge));
            RightIamge = rightIamge ?? throw new ArgumentNullException(nameof(rightIamge));
            BottomIamge = bottomIamge ?? throw new ArgumentNullException(nameof(bottomIamge));
        }

        protected override void OnRender(DrawingContext dc)
        {
            // Nothing is drawn unless each dimension is at least the sum of all four images' sizes
            // in that dimension, with widths and heights mixed across edges. For example, with
            // 10x10 images the element needs at least 40 by 40.
            if (ActualWidth <
                LeftIamge.Width +
                TopIamge.Width +
                RightIamge.Width + 
                BottomIamge.Width ||
                ActualHeight <
                LeftIamge.Height + 
                TopIamge.Height +
                RightIamge.Height + 
                BottomIamge.Height)
            {
                // This return comes before both fills, so an element that is too small draws no
                // background either.
                return;
            }

            // The transparent fill makes the whole area hit-testable even when Background is null.
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, ActualWidth, ActualHeight));
            // Both fill rectangles start at 0,0 and ignore Margin, while every edge tile below is
            // offset by Margin.Left and Margin.Top.
            dc.DrawRectangle(Background, null, new Rect(0, 0, ActualWidth, ActualHeight));


            // Guidelines are taken only from the top image width and the left image height, so
            // pixel snapping assumes every edge tile has the same size.
            dc.PushGuidelineSet(new GuidelineSet(
                GetGuidelines(ActualWidth, TopIamge.Width), 
                GetGuidelines(ActualHeight, LeftIamge.Height)));

            // The order matters where tiles overlap: later edges paint over earlier ones at the
            // corners.
            this.DrawTopLine(dc);
            this.DrawBottomLine(dc);
            this.DrawLeftLine(dc);
            this.DrawRightLine(dc);

            // Pops the guideline set pushed above, so it must stay paired with that push.
            dc.Pop();
        }

        /// <summary>
        /// 获取线条绘制的位置
        /// </summary>
        /// <param name="totalLength"></param>
        /// <param name="singleLength"></param>
        /// <returns></returns>
        private double[] GetGuidelines(double totalLength, double singleLength)
        {
            // A length shorter than one tile gives the two ends of that single tile.
            if (totalLength < singleLength)
            {
                return new double[] {0, singleLength};
            }

            var cumulative = new List<double>();
            double c;
            // Returns every multiple of singleLength up to the first one at or past totalLength.
            // For example, total 25 and single 10 give 10, 20, 30.
            for (c = singleLength; c < totalLength; c += singleLength)
            {
                cumulative.Add(c);
            }

            // After the loop, c holds the first multiple that is not below totalLength, so it
            // becomes the far guideline. For example, total 30 and single 10 add 10 and 20 inside
            // the loop, then c reaches 30 and is added here.
            cumulative.Add(c);
            return cumulative.ToArray();
        }

        /// <summary>
        /// Tiles TopIamge from left to right at y = Margin.Top. For example, ActualWidth 40 and
        /// width 10 give the corner tile at 0 and a full tile at 10, then at length 20 the final
        /// branch draws a tile at 20, rect1 at 30 and rect2 at 40.
        /// </summary>
        private void DrawTopLine(DrawingContext dc)
        {
            var width = TopIamge.Width;
            var height = TopIamge.Height;
            double length = ActualWidth;

            // Each pass draws one tile and consumes one tile width, until the remaining length is
            // used up.
            while (length > 0)
            {
                // The distance already covered from the left end; it is 0 only on the first pass,
                // which is what selects the corner branch.
                var hasDrawLength = ActualWidth - length;

                // The viewbox crops the image to the remaining length so the final partial tile is
                // not stretched. A new frozen brush is made for each tile because the crop
                // changes.
                Brush brush = new ImageBrush(TopIamge)
                {
                    ViewboxUnits = BrushMappingMode.Absolute,
                    Viewbox = new Rect(0, 0, length > width ? width : length, height)
                };
                brush.Freeze();

                // 拐点处理
                if (Nearly.Equals(hasDrawLength, 0, 1e-05))
                {
                    // BottomLeft leaves out the tile's lower-left half below its diagonal. The
                    // left edge's first tile sits at the same origin with a TopRight cut, so when
                    // both tiles have the same size their two halves share the corner square.
                    var circleDrawGeometry = this.GetTriangleGeometry(
                        new Rect(hasDrawLength + Margin.Left, 0 + Margin.Top,
                            width, height), TriangleType.BottomLeft);
                    dc.DrawGeometry(brush, null, circleDrawGeometry);
                }
                else
                {
                    // Once two tiles or less remain, this draws one full tile and then splits the
                    // rest into a full tile and a remainder, both cut diagonally. Setting length
                    // to zero ends the loop.
                    if (length <= 2 * width)
                    {
                        // This full tile is drawn with the cropped brush, so when length is below
                        // one width only part of the image fills it.
                        dc.DrawRectangle(
                            brush, 
                            null,
                            new Rect(hasDrawLength + Margin.Left, 0 + Margin.Top, width, height));
                        // Advancing past the tile just drawn places rect1 directly after it, and
                        // rect2 directly after rect1.
                        hasDrawLength += width;
                        
                        var rect1 = new Rect(hasDrawLength + Margin.Left, 0 + Margin.Top, width, height);
                        // rect2's width, length minus one tile, is also the clip amount that
                        // GetTriangleGeometry reads from it. In the 40 by 10 example this is 20 -
                        // 10 = 10.
                        var rect2 = new Rect(hasDrawLength + rect1.Width + Margin.Left, 0 + Margin.Top, length - rect1.Width, height);
                        var geometry = this.GetTriangleGeometry(rect1, rect2, true, true);
                        dc.DrawGeometry(brush, null, geometry.Item1);
                        dc.DrawGeometry(brush, null, geometry.Item2);
                        length = 0;
                    }
                    else
                    {
                        dc.DrawRectangle(
                            brush,
                            null,
                            new Rect(hasDrawLength + Margin.Left, 0 + Margin.Top, width, height));
                    }
                }

                // After the final branch, length drops from 0 to minus one width here, which ends
                // the loop.
                length -= width;
            }
        }

        private void DrawBottomLine(DrawingContext dc)
        {
            // Follows DrawTopLine along the bottom edge at y = ActualHeight - height + Margin.Top,
            // with a TopLeft cut on the first tile and the horizontal, not-clip-left pair at the
            // end.
            var width = BottomIamge.Width;
            var height = BottomIamge.Height;
            double length = ActualWidth;

            // This loop uses >= while the top loop uses >, so an exact multiple of the width runs
            // one extra pass here.
            while (length >= 0)
            {
                Console.WriteLine(length);

                var hasDrawLength = ActualWidth - length;

                Brush brush = new ImageBrush(BottomIamge)
                {
                    ViewboxUnits = BrushMappingMode.Absolute,
                    Viewbox = new Rect(0, 0, length > width ? width : length, height)
                };
                brush.Freeze();

                // 拐点处理
                if (Nearly.Equals(hasDrawLength, 0, 1e-05))
                {
                    var circleDrawGeometry = this.GetTriangleGeometry(
                        new Rect(hasDrawLength + Margin.Left, ActualHeight - height + Margin.Top,
                            width, height), TriangleType.TopLeft);
                    dc.DrawGeometry(brush, null, circleDrawGeometry);
                }
                else
                {
                    if (length <= 2 * width)
                    {
                        // Unlike the top edge, this rectangle's width is limited to the remaining
                        // length, so it matches the width of the cropped viewbox.
                        dc.DrawRectangle(
                            brush,
                            null,
                            new Rect(hasDrawLength + Margin.Left, ActualHeight - height + Margin.Top, 
                                length > width ? width : length, height));
                        hasDrawLength += width;

                        var rect1 = new Rect(hasDrawLength + Margin.Left, ActualHeight - height + Margin.Top, width, height);
                        var rect2 = new Rect(hasDrawLength + rect1.Width + Margin.Left, ActualHeight - height + Margin.Top, length - rect1.Width, height);
                        // isClipLeft false selects the horizontal case that cuts rect1's top-right
                        // corner and keeps a strip along rect2's bottom.
                        var geometry = this.GetTriangleGeometry(rect1, rect2, true, false);
                        dc.DrawGeometry(brush, null, geometry.Item1);
                        dc.DrawGeometry(brush, null, geometry.Item2);
                        length = 0;
                    }
                    else
                    {
                        dc.DrawRectangle(
                            brush,
                            null,
                            new Rect(hasDrawLength + Margin.Left, ActualHeight - height + Margin.Top, 
                                length > width ? width : length, height));
                    }
                }

                length -= width;
            }
        }

        private void DrawLeftLine(DrawingContext dc)
        {
            // Tiles LeftIamge from top to bottom at x = Margin.Left. Heights take the place of
            // widths throughout, and the viewbox crops the image's height instead of its width.
            var width = LeftIamge.Width;
            var height = LeftIamge.Height;
            double length = ActualHeight;

            while (length >= 0)
            {
                var hasDrawLength = ActualHeight - length;

                Brush brush = new ImageBrush(LeftIamge)
                {
                    ViewboxUnits = BrushMappingMode.Absolute,
                    Viewbox = new Rect(0, 0, width, length > height ? height : length)
                };
                brush.Freeze();

                // 拐点处理
                if (Nearly.Equals(hasDrawLength, 0, 1e-05))
                {
                    // TopRight leaves out the upper-right half of the first tile, the part that
                    // the top edge's BottomLeft cut keeps.
                    var circleDrawGeometry = GetTriangleGeometry(
                        new Rect(0 + Margin.Left, hasDrawLength + Margin.Top,
                            width, height), TriangleType.TopRight);
                    dc.DrawGeometry(brush, null, circleDrawGeometry);
                }
                else
                {
                    if (length <= 2 * height)
                    {
                        dc.DrawRectangle(
                            brush,
                            null,
                            new Rect(0 + Margin.Left, hasDrawLength + Margin.Top, width, height));
                        // rect1 starts one tile height lower, and rect2 sits below it with height
                        // length - height, which becomes the clip amount.
                        hasDrawLength += height;

                        var rect1 = new Rect(0 + Margin.Left, hasDrawLength + Margin.Top, width, height);
                        var rect2 = new Rect(0 + Margin.Left, hasDrawLength + rect1.Height + Margin.Top, width, length - rect1.Height);
                        // Both flags false select the final else case: rect1 loses its
                        // bottom-right corner and rect2 keeps a wedge along its left side.
                        var geometry = this.GetTriangleGeometry(rect1, rect2, false, false);
                        dc.DrawGeometry(brush, null, geometry.Item1);
                        dc.DrawGeometry(brush, null, geometry.Item2);
                        length = 0;
                    }
                    else
                    {
                        dc.DrawRectangle(
                            brush,
                            null,
                            new Rect(0 + Margin.Left, hasDrawLength + Margin.Top, width, height));
                    }
                }

                length -= height;
            }
        }

        private void DrawRightLine(DrawingContext dc)
        {
            // Tiles RightIamge down the right side at x = ActualWidth - width + Margin.Left, which
            // puts each tile flush with the right edge, offset by Margin.Left.
            var width = RightIamge.Width;
            var height = RightIamge.Height;
            double length = ActualHeight;

            while (length >= 0)
            {
                var hasDrawLength = ActualHeight - length;

                Brush brush = new ImageBrush(RightIamge)
                {
                    ViewboxUnits = BrushMappingMode.Absolute,
                    Viewbox = new Rect(0, 0, width, length > height ? height : length)
                };
                brush.Freeze();

                // 拐点处理
                if (Nearly.Equals(hasDrawLength, 0, 1e-05))
                {
                    // TopLeft leaves out the upper-left half of the top-right corner tile, the
                    // side facing the inside of the border.
                    var circleDrawGeometry = GetTriangleGeometry(
                        new Rect(ActualWidth - width + Margin.Left, hasDrawLength + Margin.Top,
                            width, height), TriangleType.TopLeft);
                    dc.DrawGeometry(brush, null, circleDrawGeometry);
                }
                else
                {
                    if (length <= 2 * height)
                    {
                        dc.DrawRectangle(
                            brush,
                            null,
                            new Rect(ActualWidth - width + Margin.Left, hasDrawLength + Margin.Top, width, height));
                        hasDrawLength += height;

                        var rect1 = new Rect(ActualWidth - width + Margin.Left, hasDrawLength + Margin.Top, width, height);
                        var rect2 = new Rect(ActualWidth - width + Margin.Left, hasDrawLength + rect1.Height + Margin.Top, width, length - rect1.Height);
                        // Vertical with isClipLeft true selects the case that cuts rect1's
                        // bottom-left corner and keeps a wedge along rect2's right side.
                        var geometry = this.GetTriangleGeometry(rect1, rect2, false, true);
                        dc.DrawGeometry(brush, null, geometry.Item1);
                        dc.DrawGeometry(brush, null, geometry.Item2);
                        length = 0;
                    }
                    else
                    {
                        dc.DrawRectangle(
                            brush,
                            null,
                            new Rect(ActualWidth - width + Margin.Left, hasDrawLength + Margin.Top, width, height));
                    }
                }

                length -= height;
            }
        }

        /// <summary>
        /// 绘制两颗圆缺角的图形，isClepLeft操作第一个矩形，否则操作第二个矩形
        /// </summary>
        /// <param name="rect1"></param>
        /// <param name="rect2"></param>
        /// <param name="isHorizontal"></param>
        /// <returns></returns>
        private Tuple<Geometry, Geometry> GetTriangleGeometry(Rect rect1, Rect rect2, 
            bool isHorizontal, bool isClipLeft)
        {
            // Horizontal and clip-left, used by the top edge, with c = rect2.Width. For a 10 by 10
            // rect1 at 0,0 and c = 4, rect1 keeps (0,0) (0,10) (5,10) (10,5) (10,0), and rect2 at
            // x 10 keeps (10,0) (10,5) (14,1) (14,0). Both cuts lie on one line of slope -1
            // running through (5,10), (10,5) and (14,1).
            if (isHorizontal && isClipLeft)
            {
                var clipWidth = rect2.Width;
                var geometry1 = this.CreatePathGemetry(rect1.TopLeft,
                    rect1.BottomLeft, new Point(rect1.Left + clipWidth + 1, rect1.Bottom),
                    new Point(rect1.Right, rect1.Top + clipWidth + 1), rect1.TopRight);
                var geometry2 = this.CreatePathGemetry(rect2.TopLeft,
                    new Point(rect2.Left, rect2.Top + clipWidth + 1), new Point(rect2.Right, rect2.Top + 1),
                    rect2.TopRight);
                return new Tuple<Geometry, Geometry>(geometry1, geometry2);
            }
            
            // Horizontal, used by the bottom edge. With the same numbers, rect1 keeps (0,0) (0,10)
            // (10,10) (10,5) (5,0), and rect2 keeps (10,10) (14,10) (14,9) (10,5), so the cut runs
            // down through (5,0), (10,5) and (14,9).
            if (isHorizontal && !isClipLeft)
            {
                var clipWidth = rect2.Width;
                var geometry1 = this.CreatePathGemetry(rect1.TopLeft,
                    rect1.BottomLeft, rect1.BottomRight, new Point(rect1.Right, rect1.Bottom - clipWidth - 1),
                    new Point(rect1.Left + clipWidth + 1, rect1.Top));
                var geometry2 = this.CreatePathGemetry(rect2.BottomLeft,
                    rect2.BottomRight, new Point(rect2.Right, rect2.Bottom - 1),
                    new Point(rect2.Left, rect2.Bottom - clipWidth - 1));
                return new Tuple<Geometry, Geometry>(geometry1, geometry2);
            }
            // Vertical and clip-left, used by the right edge, with c = rect2.Height. For a 10 by
            // 10 rect1 at 0,0 and c = 4, rect1 keeps (0,0) (0,5) (5,10) (10,10) (10,0), and rect2
            // at y 10 keeps (10,10) (5,10) (9,14) (10,14), along one line through (0,5), (5,10)
            // and (9,14).
            if (!isHorizontal && isClipLeft)
            {
                var clipHeight = rect2.Height;
                var geometry1 = this.CreatePathGemetry(rect1.TopLeft, 
                    new Point(rect1.Left, rect1.Top + clipHeight + 1), 
                    new Point(rect1.Right - clipHeight - 1, rect1.Bottom), 
                    rect1.BottomRight, rect1.TopRight);
                var geometry2 = this.CreatePathGemetry(rect2.TopRight,
                    new Point(rect2.Right - clipHeight - 1, rect2.Top), new Point(rect2.Right - 1, rect2.Bottom),
                    rect2.BottomRight);
                return new Tuple<Geometry, Geometry>(geometry1, geometry2);
            }
            
            else
            {
                // Vertical and not clip-left, used by the left edge. rect1 keeps (0,0) (0,10)
                // (5,10) (10,5) (10,0), and rect2 at y 10 keeps (0,10) (0,14) (1,14) (5,10), so
                // the cut runs through (10,5), (5,10) and (1,14).
                var clipHeight = rect2.Height;

                var geometry1 = this.CreatePathGemetry(rect1.TopLeft,
                    rect1.BottomLeft, new Point(rect1.Left + clipHeight + 1, rect1.Bottom), 
                    new Point(rect1.Right, rect1.Top + clipHeight + 1), rect1.TopRight);
                var geometry2 = this.CreatePathGemetry(rect2.TopLeft,
                    rect2.BottomLeft, new Point(rect2.Left + 1, rect2.Bottom),
                    new Point(rect2.Left + clipHeight + 1, rect2.Top));

                return new Tuple<Geometry, Geometry>(geometry1, geometry2);
            }
        }

        /// <summary>
        /// Cuts a small one pixel corner triangle off a corner tile. Unknown values fall back to
        /// TopRight.
        /// </summary>
        private Geometry GetTriangleGeometry(Rect rect, TriangleType clipTriangleType)
        {
            // Each case keeps the tile except for the half on the named corner's side of a
            // diagonal, which is pulled in by one unit at each end. For BottomLeft on a 10 by 10
            // rect at 0,0, the kept figure runs (9,10) (10,10) (10,0) (0,0) (0,1) and closes,
            // leaving out everything below the line from (0,1) to (9,10).
            switch (clipTriangleType)
            {
                case TriangleType.BottomLeft:
                    return this.CreatePathGemetry(new Point(rect.Right - 1, rect.Bottom),
                        rect.BottomRight, rect.TopRight, rect.TopLeft,
                        new Point(rect.Left, rect.Top + 1));
                case TriangleType.BottomRight:
                    return this.CreatePathGemetry(new Point(rect.Left + 1, rect.Bottom),
                        rect.BottomLeft, rect.TopLeft, rect.TopRight,
                        new Point(rect.Right, rect.Top + 1));

                case TriangleType.TopLeft:
                    return this.CreatePathGemetry(new Point(rect.Right - 1, rect.Top),
                        rect.TopRight, rect.BottomRight, rect.BottomLeft,
                        new Point(rect.Left, rect.Bottom - 1));

                case TriangleType.TopRight:
                default:
                    return this.CreatePathGemetry(new Point(rect.Left + 1, rect.Top),
                        rect.TopLeft, rect.BottomLeft, rect.BottomRight,
                        new Point(rect.Right, rect.Bottom - 1));
            }
        }

        /// <summary>
        /// Builds one closed figure from straight, unstroked segments, so only the fill is visible.
        /// </summary>
        private PathGeometry CreatePathGemetry(Point start, params Point[] points)
        {
            // Points are joined in the order given and the figure closes back to start, so callers
            // list corners in order going round the shape.
            var segments = new List<PathSegment>();

            foreach (var point in points)
            {
                segments.Add(new LineSegment(point, false));
            }

            return new PathGeometry
            {
                Figures = new PathFigureCollection
                {
                    new PathFigure(start, segments, true)
                }
            };
        }

        /// <summary>
        /// Names the corner whose side of the diagonal the single-rect GetTriangleGeometry leaves
        /// out of a tile.
        /// </summary>
        private enum TriangleType
        {
            TopLeft = 0,

            BottomLeft = 1,

            TopRight = 2,

            BottomRight = 3
        }
    }
}
