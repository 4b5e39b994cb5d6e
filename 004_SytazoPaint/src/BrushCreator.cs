/*
 * Keeps one shared brush for each BrushStyle. The static constructor builds them all once, and
 * Create hands them out. The rotate-origin brush is an image brush drawn from two path geometries,
 * one laid over the other.
 */
using System.Collections.Generic;
using System.Windows.Media;
namespace Sytazo.Paint
{
    public static class BrushCreator
    {
        /// <summary>
        /// Only the static constructor fills this. Every Create call returns the same Brush
        /// instance for a style, so all callers share it.
        /// </summary>
        private static Dictionary<BrushStyle, Brush> _dic;

        static BrushCreator()
        {
            _dic = new Dictionary<BrushStyle, Brush>();

            _dic.Add(BrushStyle.Accent, new SolidColorBrush(new Color() { A = 255, R = 0, G = 133, B = 205 }));
            _dic.Add(BrushStyle.RotateOrigin, GetRotateOriginBrush());
        }

        public static Brush Create(BrushStyle style)
        {
            // The indexer throws KeyNotFoundException for any style the static constructor did not
            // add; only Accent and RotateOrigin are registered.
            return _dic[style];
        }

        private static Brush GetRotateOriginBrush()
        {
            var geo                                     
                = Geometry.Parse(@"M8,10.7439414C9.27862017,10.2920141,10.2920141,9.27862017,10.7439414,8L11.5,8C12.3342028,8 13,7.32842712 13,6.5 13,5.66579723 12.3284271,5 11.5,5L10.7439414,5C10.2920141,3.72137983,9.27862017,2.70798594,8,2.25605856L8,1.5C8,0.665797234 7.32842712,0 6.5,0 5.66579723,0 5,0.671572875 5,1.5L5,2.25605856C3.72137983,2.70798594,2.70798594,3.72137983,2.25605856,5L1.5,5C0.665797234,5 0,5.67157288 0,6.5 0,7.33420277 0.671572875,8 1.5,8L2.25605856,8C2.70798594,9.27862017,3.72137983,10.2920141,5,10.7439414L5,11.5C5,12.3342028 5.67157288,13 6.5,13 7.33420277,13 8,12.3284271 8,11.5L8,10.7439414z M6.5,10C8.43299662,10 10,8.43299662 10,6.5 10,4.56700338 8.43299662,3 6.5,3 4.56700338,3 3,4.56700338 3,6.5 3,8.43299662 4.56700338,10 6.5,10z M6.5,9C7.88071187,9 9,7.88071187 9,6.5 9,5.11928813 7.88071187,4 6.5,4 5.11928813,4 4,5.11928813 4,6.5 4,7.88071187 5.11928813,9 6.5,9z M6.5,8C7.32842712,8 8,7.32842712 8,6.5 8,5.67157288 7.32842712,5 6.5,5 5.67157288,5 5,5.67157288 5,6.5 5,7.32842712 5.67157288,8 6.5,8z");

            var geo2                                      
                = Geometry.Parse(@"M6.5,10C8.43299662,10 10,8.43299662 10,6.5 10,4.56700338 8.43299662,3 6.5,3 4.56700338,3 3,4.56700338 3,6.5 3,8.43299662 4.56700338,10 6.5,10z M6.5,9C7.88071187,9 9,7.88071187 9,6.5 9,5.11928813 7.88071187,4 6.5,4 5.11928813,4 4,5.11928813 4,6.5 4,7.88071187 5.11928813,9 6.5,9z M10,6L12,6 12,7 10,7 10,6z M1,6L3,6 3,7 1,7 1,6z M6,1L7,1 7,3 6,3 6,1z M6,10L7,10 7,12 6,12 6,10z M6,6L7,6 7,7 6,7 6,6z");

            // Children are drawn in the order they are added, so the black geometry is painted
            // over the white one.
            var drawingGroup = new DrawingGroup();
            drawingGroup.Children.Add(new GeometryDrawing(Brushes.White, new Pen(), geo));
            drawingGroup.Children.Add(new GeometryDrawing(Brushes.Black, new Pen(), geo2));

            // Wrapping the DrawingGroup in a DrawingImage lets the vector drawing act as an
            // ImageBrush source, stretched over whatever area the brush paints.
            return new ImageBrush() { ImageSource = new DrawingImage() { Drawing = drawingGroup } };
        }
    }
}
