/*
 * Builds one outline geometry from a set of inks. Each ink with at least three points is thinned,
 * stroked at a uniform thickness and unioned with the rest. The result is moved so its bounds
 * start at (0,0), and the untranslated bounds come back through the out parameter. If no ink
 * qualifies, both the geometry and the bounds are null.
 */
using System;
using System.Collections.Generic;
using Sytazo.Paint.Framework;
using System.Linq;
using System.Windows;
using SytazoStroke = System.Windows.Ink.Stroke;
using StylusPointCollection = System.Windows.Input.StylusPointCollection;
using System.Windows.Media;
using DrawingAttributes = System.Windows.Ink.DrawingAttributes;

namespace Sytazo.Paint.Inks.InkEffectModule
{
    /// <summary>
    /// 墨迹相关的几何工具帮助类
    /// </summary>
    static class InkGeometryHelper
    {
        /// <summary>
        /// 从墨迹中创建一个几何图形
        /// </summary>
        /// <param name="inkCollection"></param>
        /// <param name="strokeThickness"></param>
        /// <param name="originBoundsWithoutTransform">得到的几何图形原始的Bounds，未经过任何偏移变换的</param>
        /// <returns></returns>
        public static Geometry CreateGeometryFromInks(IEnumerable<Ink> inkCollection, double strokeThickness, out Rect? originBoundsWithoutTransform)
        {
            PathGeometry outputGeometry = null;
            foreach (var ink in inkCollection)
            {
                if (ink.Points.Count() >= 3)
                {
                    // Points at indices 0, 5, 10 and so on are dropped, so 12 points leave 9.
                    StylusPointCollection pts = new StylusPointCollection(ink.Points.Where((p, index) => index % 5 != 0).ToList());
                    // Width and height both equal strokeThickness, so each outline is a band of
                    // uniform width.
                    SytazoStroke stroke = new SytazoStroke(pts, new DrawingAttributes { Width = strokeThickness, Height = strokeThickness });
                    var strokeOutline = stroke.GetGeometry();
                    if (outputGeometry == null)
                    {
                        outputGeometry = PathGeometry.CreateFromGeometry(strokeOutline);
                    }
                    else
                    {
                        outputGeometry = Geometry.Combine(outputGeometry, strokeOutline, GeometryCombineMode.Union, Transform.Identity);
                    }
                }
            }

            //获取原始矩形，再将几何图形移动到原点
            originBoundsWithoutTransform = outputGeometry?.Bounds;
            if (outputGeometry != null)
            {
                var oriBounds = outputGeometry.Bounds;
                outputGeometry.Transform = new TranslateTransform(-oriBounds.X, -oriBounds.Y);
                // Combining with an empty geometry bakes the translate into new figures, so the
                // returned geometry has an identity transform and bounds at the origin.
                outputGeometry = Geometry.Combine(outputGeometry, Geometry.Empty, GeometryCombineMode.Union, Transform.Identity);
            }

            return outputGeometry;
        }
    }
}
