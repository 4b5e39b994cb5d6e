/*
 * Maps each BrushStyle value to a brush. Accent comes from the shared media BrushCreator, keyed by
 * a colour string. RotateOrigin is built once on first request from two parsed path geometries and
 * returned as a frozen ImageBrush shared by all callers. Any other value throws.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// Paint.Features 中使用的画刷样式
    /// </summary>
    public static class BrushStyleCreator
    {
        /// <summary>
        /// Nothing is cached in this class: every read asks the shared creator again with the same
        /// colour string.
        /// </summary>
        private static SolidColorBrush AccentSolidColorBrush => Sytazo.Windows.Media.BrushCreator.GetOrCreate("#FF0085CD");

        /// <summary>
        /// 创建指定样式的画刷
        /// </summary>
        /// <param name="style">画刷的样式</param>
        /// <returns>创建的画刷</returns>
        public static Brush GetOrCreate(BrushStyle style)
        {
            switch (style)
            {
                case BrushStyle.Accent:
                    return AccentSolidColorBrush;
                case BrushStyle.RotateOrigin:
                    return rotateOriginBrush.Value;
                default:
                    // Hit by values outside the enum, for example an int cast to BrushStyle. The
                    // exception carries the raw integer so the bad value can be seen.
                    throw new InvalidEnumArgumentException("传入无法识别的BrushStyle值", (Int32)style, typeof(BrushStyle));
            }
        }

        /// <summary>
        /// Lazy&lt;T&gt; with the default thread-safety mode runs GetRotateOriginBrush at most
        /// once, even if several threads make the first request together.
        /// </summary>
        private static readonly Lazy<Brush> rotateOriginBrush = new Lazy<Brush>(GetRotateOriginBrush);

        private static Brush GetRotateOriginBrush()
        {
            var firstGeometry = Geometry.Parse("M8,10.7439414C9.27862017,10.2920141,10.2920141,9.27862017,10.7439414,8L11.5,8C12.3342028,8 13,7.32842712 13,6.5 13,5.66579723 12.3284271,5 11.5,5L10.7439414,5C10.2920141,3.72137983,9.27862017,2.70798594,8,2.25605856L8,1.5C8,0.665797234 7.32842712,0 6.5,0 5.66579723,0 5,0.671572875 5,1.5L5,2.25605856C3.72137983,2.70798594,2.70798594,3.72137983,2.25605856,5L1.5,5C0.665797234,5 0,5.67157288 0,6.5 0,7.33420277 0.671572875,8 1.5,8L2.25605856,8C2.70798594,9.27862017,3.72137983,10.2920141,5,10.7439414L5,11.5C5,12.3342028 5.67157288,13 6.5,13 7.33420277,13 8,12.3284271 8,11.5L8,10.7439414z M6.5,10C8.43299662,10 10,8.43299662 10,6.5 10,4.56700338 8.43299662,3 6.5,3 4.56700338,3 3,4.56700338 3,6.5 3,8.43299662 4.56700338,10 6.5,10z M6.5,9C7.88071187,9 9,7.88071187 9,6.5 9,5.11928813 7.88071187,4 6.5,4 5.11928813,4 4,5.11928813 4,6.5 4,7.88071187 5.11928813,9 6.5,9z M6.5,8C7.32842712,8 8,7.32842712 8,6.5 8,5.67157288 7.32842712,5 6.5,5 5.67157288,5 5,5.67157288 5,6.5 5,7.32842712 5.67157288,8 6.5,8z");
            var secondGeometry = Geometry.Parse("M6.5,10C8.43299662,10 10,8.43299662 10,6.5 10,4.56700338 8.43299662,3 6.5,3 4.56700338,3 3,4.56700338 3,6.5 3,8.43299662 4.56700338,10 6.5,10z M6.5,9C7.88071187,9 9,7.88071187 9,6.5 9,5.11928813 7.88071187,4 6.5,4 5.11928813,4 4,5.11928813 4,6.5 4,7.88071187 5.11928813,9 6.5,9z M10,6L12,6 12,7 10,7 10,6z M1,6L3,6 3,7 1,7 1,6z M6,1L7,1 7,3 6,3 6,1z M6,10L7,10 7,12 6,12 6,10z M6,6L7,6 7,7 6,7 6,6z");

            var drawingGroup = new DrawingGroup();
            // The black drawing is added second, so it is drawn on top of the white one. A Pen
            // made with no brush draws no outline, so only the fills show.
            drawingGroup.Children.Add(new GeometryDrawing(Brushes.White, new Pen(), firstGeometry));
            drawingGroup.Children.Add(new GeometryDrawing(Brushes.Black, new Pen(), secondGeometry));

            ImageBrush imageBrush = new ImageBrush(new DrawingImage() { Drawing = drawingGroup });
            // Freezing makes the single shared brush immutable and usable from threads other than
            // the one that built it.
            TryFreeze(imageBrush);

            return imageBrush;
        }

        private static void TryFreeze(Freezable freezable)
        {
            // Freeze throws when the object cannot be frozen. Checking CanFreeze first leaves such
            // a brush unfrozen instead of failing.
            if (freezable.CanFreeze)
            {
                freezable.Freeze();
            }
        }
    }
}
