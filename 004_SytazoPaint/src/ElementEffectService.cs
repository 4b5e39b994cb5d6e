/*
 * Builds DrawingVisuals for element effects: a mirrored reflection and a blurred shadow. The
 * reflection paints the element through an unstretched VisualBrush into a rectangle and flips it
 * vertically below the bounds, then applies the mask and opacity. The shadow clones the geometry
 * and stacks the geometry's own transform, the element rotation and an optional shadow transform.
 * It draws the result with a pen and fill, then blurs it, may offset it, and sets its opacity.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Sytazo.Paint
{
    /// <summary>
    /// IEffect帮助类
    /// </summary>
    public static class ElementEffectService
    {
        /// <summary>
        /// 生成反射的visual
        /// </summary>
        public static DrawingVisual CreateReflectionVisual(Visual element, Rect bounds, ReflectionInfo reflectionInfo, Rect correctRect)
        {
            // The mirror line is the bottom edge of bounds. X is 0 because a horizontal scale of 1
            // ignores the center's X.
            return CreateReflection(element, new Point(0, bounds.Bottom), reflectionInfo, correctRect);
        }
        /// <summary>
        /// 生成反射效果
        /// </summary>
        /// <param name="element"></param>
        /// <param name="scalePoint">放大中心点</param>
        /// <param name="reflectionInfo"></param>
        /// <param name="rect"></param>
        private static DrawingVisual CreateReflection(Visual element, Point scalePoint, ReflectionInfo reflectionInfo, Rect rect)
        {
            var brush = new VisualBrush();
            brush.AlignmentX = AlignmentX.Left;
            brush.AlignmentY = AlignmentY.Top;
            brush.Visual = element;
            brush.Stretch = Stretch.None;
            var mirror = new DrawingVisual();
            using (var context = mirror.RenderOpen())
            {
                context.DrawRectangle(brush, null, rect);
            }

            // A ScaleY of -1 about y = b + OffsetY/2 maps y to 2b + OffsetY - y. E.g. bottom 100
            // and OffsetY 10 put the mirrored bottom edge at 110, a gap of 10 below the element.
            mirror.Transform = new ScaleTransform(1, -1, scalePoint.X, scalePoint.Y + reflectionInfo.OffsetY / 2d);
            mirror.OpacityMask = reflectionInfo.OpacityMask;
            mirror.Opacity = reflectionInfo.Opacity;
            return mirror;
        }

        /// <param name="opacity">文字有颜色透明度</param>
        public static DrawingVisual CreateShadow(Geometry geometry, ShadowInfo shadowInfo, double rotation, Point center, double thickness, bool isTransparent, double opacity)
        {
            var dv = new DrawingVisual();
            var shadowGeometry = GetShadowGeometry(geometry, shadowInfo, rotation, center);
            using (var dc = dv.RenderOpen())
            {
                var pen = new Pen(shadowInfo.ShadowBrush, thickness);
                if (shadowInfo.IsDropShadow)
                {
                    //解决方位360度情况下“绕视图中心4周阴影”效果；方法是借助一个宽线条，将预定宽度的的阴影撑到terminaling部分中
                    if (Math.Abs(shadowInfo.Angle - 360) < 0.1)
                    {
                        pen = new Pen(shadowInfo.ShadowBrush, shadowInfo.ArroundOffset + thickness);
                    }
                    // With a transparent fill and near-zero thickness, the pen goes back to the
                    // thin one, dropping the wide 360-degree stroke.
                    if (isTransparent && thickness < 0.1)
                    {
                        pen = new Pen(shadowInfo.ShadowBrush, thickness);
                    }
                }

                // A transparent fill leaves only the stroke to cast the shadow.
                dc.DrawGeometry(isTransparent ? Brushes.Transparent : shadowInfo.ShadowBrush, pen, shadowGeometry);
            }
            dv.Effect = new BlurEffect() { RenderingBias = RenderingBias.Performance, Radius = shadowInfo.BlurRadius };
            // At 360 degrees the wide pen already spreads the shadow around the shape, so no
            // translation is applied. Other angles shift it by ArroundOffsetX and ArroundOffsetY.
            if (shadowInfo.IsDropShadow && Math.Abs(shadowInfo.Angle - 360) > 0.1)
                dv.Transform = new TranslateTransform(shadowInfo.ArroundOffsetX, shadowInfo.ArroundOffsetY);

            // The shadow's opacity is scaled by the caller's opacity; e.g. 0.5 × 0.8 gives 0.4.
            dv.Opacity = shadowInfo.Opacity * opacity;
            return dv;
        }

        private static Geometry GetShadowGeometry(Geometry geometry, ShadowInfo shadowInfo, double rotation, Point center)
        {
            // Cloning leaves the caller's geometry and its transform untouched.
            var shadowGeometry = geometry.Clone();
            var group = new TransformGroup();
            if (shadowGeometry.Transform != null)
            {
                group.Children.Add(shadowGeometry.Transform);
            }

            group.Children.Add(new RotateTransform(rotation, center.X, center.Y));
            shadowGeometry.Transform = group;
            // Bounds are taken after rotation but before the shadow transform. They anchor the
            // translation added below.
            var rect = shadowGeometry.Bounds;
            if (shadowInfo.ShadowTransform != null)
            {
                // After ShadowTransform, a translation is appended. X is XScale times the rotated
                // bottom. Y moves the transformed shape so its bottom (IsUp) or top lands at the
                // rotated bottom plus OffsetY. E.g. rotated bottom 100, transformed top 60 and
                // OffsetY 5 give a shift of 45, putting the top at 105.
                group.Children.Add(shadowInfo.ShadowTransform);
                shadowGeometry.Transform = group;
                ((TransformGroup)shadowGeometry.Transform).Children.Add(new TranslateTransform(shadowInfo.XScale * rect.Bottom, shadowInfo.IsUp ? rect.Bottom - shadowGeometry.Bounds.Bottom + shadowInfo.OffsetY : rect.Bottom - shadowGeometry.Bounds.Top + shadowInfo.OffsetY));
            }
            return shadowGeometry;
        }
    }
}
