/*
 * Builds the DrawingVisuals that ElementEffect attaches for reflections and shadows. A reflection
 * paints the element through a VisualBrush into a rectangle, then flips it vertically about a line
 * under the element's bounds. A shadow clones the geometry, rotates it, and may apply the info's
 * ShadowTransform with a translation to balance it. It is then drawn with a fill and pen, blurred
 * and offset by the drop-shadow offset.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Sytazo.Paint.Framework
{
    public static class ElementEffectService
    {
        public static DrawingVisual CreateReflectionVisual(Visual element, Rect bounds, ReflectionInfo reflectionInfo, Rect correctRect)
        {
            // The mirror line runs along the Bottom of the given bounds; its X does not matter,
            // because the flip only scales Y.
            return CreateReflection(element, new Point(0, bounds.Bottom), reflectionInfo, correctRect);
        }

        private static DrawingVisual CreateReflection(Visual element, Point scalePoint, ReflectionInfo reflectionInfo, Rect rect)
        {
            // With no stretch and top-left alignment, the element is painted at its own size from
            // the rect's top-left corner.
            VisualBrush visualBrush = new VisualBrush();
            visualBrush.AlignmentX = AlignmentX.Left;
            visualBrush.AlignmentY = AlignmentY.Top;
            visualBrush.Visual = element;
            visualBrush.Stretch = Stretch.None;

            // Rects shorter than 10 are raised to 10, and the mirror line is kept at least 10
            // down.
            if (rect.Height < 10)
            {
                rect.Height = 10;
                scalePoint.Y = scalePoint.Y < 10 ? 10 : scalePoint.Y;
            }

            DrawingVisual reflection = new DrawingVisual();
            using (DrawingContext context = reflection.RenderOpen())
            {
                context.DrawRectangle(visualBrush, null, rect);
            }
            // Flips about y = Y + OffsetY / 2, so a point on the mirror line lands OffsetY below
            // it. With Bottom 100 and OffsetY 8, the centre is 104 and y 100 maps to 108, leaving
            // an 8-unit gap.
            reflection.Transform = new ScaleTransform(1, -1, scalePoint.X, scalePoint.Y + (reflectionInfo.OffsetY / 2));
            reflection.OpacityMask = reflectionInfo.OpacityMask;
            reflection.Opacity = reflectionInfo.Opacity;
            return reflection;
        }

        public static DrawingVisual CreateShadow(Geometry geometry, ShadowInfo shadowInfo, double rotation, Point center, double thickness, bool isTransparent, double opacity)
        {
            return CreateShadowInner(GetShadowGeometry(geometry, shadowInfo, rotation, center), shadowInfo, thickness, isTransparent, opacity);
        }

        private static DrawingVisual CreateShadowInner(Geometry shadowGeometry, ShadowInfo shadowInfo, double thickness, bool isTransparent, double opacity)
        {
            DrawingVisual Shadow = new DrawingVisual();
            using (DrawingContext context = Shadow.RenderOpen())
            {
                // The pen is chosen in steps. It starts at the plain thickness; a drop shadow at
                // an angle within 0.1 of 360 widens it by ArroundOffset (offset 5 with thickness 1
                // gives 6). A transparent shadow with thickness under 0.1 goes back to the plain
                // pen.
                Pen pen = new Pen(shadowInfo.ShadowBrush, thickness);


                if (shadowInfo.IsDropShadow)
                {
                    if (Math.Abs(shadowInfo.Angle - 360) < 0.1)
                    {
                        pen = new Pen(shadowInfo.ShadowBrush, shadowInfo.ArroundOffset + thickness);
                    }

                    if (isTransparent && thickness < 0.1)
                    {
                        pen = new Pen(shadowInfo.ShadowBrush, thickness);
                    }
                }
                pen.LineJoin = PenLineJoin.Round;

                // A transparent shadow keeps a transparent fill, so only the stroke is visible.
                context.DrawGeometry(isTransparent ? Brushes.Transparent : shadowInfo.ShadowBrush, pen, shadowGeometry);
            }
            Shadow.Effect = new BlurEffect() { RenderingBias = RenderingBias.Performance, Radius = shadowInfo.BlurRadius };

            // The translation is skipped at 360, where the widened stroke takes the place of the
            // offset.
            if (shadowInfo.IsDropShadow && Math.Abs(shadowInfo.Angle - 360) > 0.1)
            {
                Shadow.Transform = new TranslateTransform(shadowInfo.ArroundOffsetX, shadowInfo.ArroundOffsetY);
            }

            // Combines both factors, so an info opacity of 0.6 with an opacity of 0.5 gives 0.3.
            Shadow.Opacity = shadowInfo.Opacity * opacity;
            return Shadow;
        }


        /// <summary>
        /// Returns a transformed clone and leaves the caller's geometry and its Transform
        /// unchanged; any existing transform is applied before the rotation about center.
        /// </summary>
        public static Geometry GetShadowGeometry(Geometry geometry, ShadowInfo shadowInfo, double rotation, Point center)
        {
            Geometry shadowGeometry = geometry.Clone();
            TransformGroup tfGroup = new TransformGroup();
            if (shadowGeometry.Transform != null)
            {
                tfGroup.Children.Add(shadowGeometry.Transform);
            }
            tfGroup.Children.Add(new RotateTransform(rotation, center.X, center.Y));
            shadowGeometry.Transform = tfGroup;
            // These bounds are taken after rotation but before ShadowTransform, and serve as the
            // reference for the translation below.
            Rect boundRect = shadowGeometry.Bounds;
            if (shadowInfo.ShadowTransform != null)
            {
                // After ShadowTransform, a translation moves the shape by XScale times the
                // original Bottom in X. In Y it puts the shape's bottom (when IsUp) or its top on
                // the original Bottom plus OffsetY. With an original Bottom of 100, a transformed
                // top of 40 and OffsetY 2, the Y shift is 62, so the top lands at 102.
                tfGroup.Children.Add(shadowInfo.ShadowTransform);
                shadowGeometry.Transform = tfGroup;
                ((TransformGroup)shadowGeometry.Transform).Children.Add(new TranslateTransform(shadowInfo.XScale * boundRect.Bottom, shadowInfo.IsUp ? (boundRect.Bottom - shadowGeometry.Bounds.Bottom) + shadowInfo.OffsetY : (boundRect.Bottom - shadowGeometry.Bounds.Top) + shadowInfo.OffsetY));
            }
            return shadowGeometry;
        }
    }
}
