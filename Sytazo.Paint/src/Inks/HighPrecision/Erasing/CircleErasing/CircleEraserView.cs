/*
 * Draws the circle eraser's look once: a lazily created static DrawingVisual holding a light
 * filled circle with a faint dark outline and two rounded vertical bars inside it. Every
 * CircleEraserView hands that same visual to its base class, so the drawing is built on first use
 * and then shared by all views.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Media;

namespace Sytazo.Paint.Inks.HighPrecision.Erasing.CircleErasing
{
    internal class CircleEraserView : HighPrecisionEraserViewBase, IEraserView
    {
        /// <summary>
        /// Lazy defers the build until the first view is constructed, and with its default
        /// thread-safety mode it builds the visual only once.
        /// </summary>
        private static readonly Lazy<DrawingVisual> _lazyCircleEraserDrawingVisual = new Lazy<DrawingVisual>(CreateCircleEraserDrawingVisual);
        
        public CircleEraserView() : base(LazyCircleEraserDrawingVisual.Value)
        {
        }

        private static Lazy<DrawingVisual> LazyCircleEraserDrawingVisual => _lazyCircleEraserDrawingVisual;

        #region 绘制圆形橡皮擦的视觉图形

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA2000:丢失范围之前释放对象", Justification = "<挂起>")]
        private static DrawingVisual CreateCircleEraserDrawingVisual()
        {
            var result = new DrawingVisual();

            // Disposing the context ends rendering and commits the drawn content to the visual.
            using (var context = result.RenderOpen())
            {
                var group = new DrawingGroup();
                var children = group.Children;

                const int thickness = 1;
                // The outer diameter is 2*19+1 = 39.
                const int width = 2 * 19 + 1;
                const int height = 2 * 19 + 1;
                
                {
                    // A RectangleGeometry whose corner radii are half its width and height draws a
                    // circle. The rect starts at thickness/2 = 0.5, so the 1-unit stroke, centered
                    // on the edge, spans 0 to 40, and the circle's center is 0.5 + 19.5 = 20. The
                    // pen is black at 0.15 opacity.
                    var drawing = new GeometryDrawing
                    {
                        Brush = BrushCreator.GetOrCreate("#FFF2EEEB"),
                        Pen = new Pen(new SolidColorBrush(new Color {A = 255, R = 0, B = 0, G = 0})
                            {
                                Opacity = 0.15
                            }, thickness)
                        {
                            StartLineCap = PenLineCap.Flat,
                            EndLineCap = PenLineCap.Flat,
                            LineJoin = PenLineJoin.Miter
                        },
                        Geometry = new RectangleGeometry()
                        {
                            Rect = new Rect(thickness / 2d, thickness / 2d, width, height),
                            RadiusX = width / 2d,
                            RadiusY = height / 2d
                        },
                    };
                    children.Add(drawing);
                }

                #region 橡皮擦内部图案

                {
                    // There are two 4×20 bars with 2-unit corner radii: this one spans x 12..16
                    // and the next spans x 24..28, both over y 10..30. The pair therefore sits
                    // symmetric about the circle's center at (20, 20).
                    var innerDrawing = new GeometryDrawing
                    {
                        Brush = BrushCreator.GetOrCreate("#FFD1CFCD"),
                        Geometry = new RectangleGeometry
                        {
                            Rect = new Rect
                            {
                                Width = 4,
                                Height = 20,
                                X = 12,
                                Y = 10
                            },
                            RadiusX = 2,
                            RadiusY = 2,
                        }
                    };
                    group.Children.Add(innerDrawing);
                }
                {
                    var innerDrawing = new GeometryDrawing
                    {
                        Brush = BrushCreator.GetOrCreate("#FFD1CFCD"),
                        Geometry = new RectangleGeometry
                        {
                            Rect = new Rect
                            {
                                Width = 4,
                                Height = 20,
                                X = 24,
                                Y = 10
                            },
                            RadiusX = 2,
                            RadiusY = 2
                        }
                    };
                    group.Children.Add(innerDrawing);
                }
                #endregion
                
                // The group is frozen before drawing, so it can no longer change once it is part
                // of the shared visual.
                group.Freeze();
                context.DrawDrawing(group);
            }

            return result;
        }
        
        #endregion
    }
}
