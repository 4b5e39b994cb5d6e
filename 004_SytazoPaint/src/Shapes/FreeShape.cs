/*
 * Holds a freehand curve whose key points and Bezier data are turned into geometry by
 * GeometryHelper. Each redraw rebuilds the curve and, if its bounds do not start at the origin,
 * shifts both geometry and key points so they do, recording the shift in OffsetXy and resizing the
 * shape to the bounds. Saving stores the built path, and loading parses a path back into key
 * points and Bezier data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Storage.Standard;
using Geometry = System.Windows.Media.Geometry;

namespace Sytazo.Paint.Shapes
{
    public class FreeShape : ShapeBase
    {
        /// <summary>
        /// Carries the control-point indexes that GetControlPoints and SetControlPoints read and
        /// write.
        /// </summary>
        public BezierInfos BezierInfos { get; set; }

        public FreeShape()
        {
            BezierInfos = new BezierInfos();
        }

        /// <summary>
        /// 重绘几何
        /// </summary>
        public override void RedrawGeometry()
        {
            BaseGeometry = CreateFreeLineGeometry();
            // The shape size follows the curve's bounds after any shift.
            SetSize(BaseGeometry.Bounds.Width, BaseGeometry.Bounds.Height);
            InvalidateVisual();
        }

        /// <summary>
        /// 生成自由线条几何元素
        /// </summary>
        /// <returns></returns>
        private Geometry CreateFreeLineGeometry()
        {
            Geometry geometry = GeometryHelper.GetBezierGeometry(KeyPoints.ToList(), BezierInfos, true);
            // Reset on each build, so OffsetXy holds only this build's shift.
            OffsetXy = new Point();
            // 解决贝塞尔曲线框选框错误问题
            if (!IsCorrectGeometry(geometry))
            {
                // E.g. bounds starting at (12, -3) give OffsetXy (12, -3), and a key point at (20,
                // 5) becomes (8, 8).
                OffsetXy = new Point(geometry.Bounds.X, geometry.Bounds.Y);
                geometry.Transform = new TranslateTransform(-geometry.Bounds.X, -geometry.Bounds.Y);
                for (int j = 0; j < KeyPoints.Count; j++)
                {
                    KeyPoints[j] = new Point(KeyPoints[j].X - OffsetXy.X, KeyPoints[j].Y - OffsetXy.Y);
                }
            }


            return geometry;
        }

        /// <summary>
        /// A bounds origin within 0.0001 of (0, 0) on both axes counts as already aligned.
        /// </summary>
        private bool IsCorrectGeometry(Geometry geometry)
        {
            //首点偏差不大
            return Math.Abs(geometry.Bounds.X) < 0.0001 && Math.Abs(geometry.Bounds.Y) < 0.0001;
        }
        
        public override Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            // The saved path is the built BaseGeometry, after any shift to the origin.
            CustomGeometry geometry = new CustomGeometry
            {
                GeometryType = ShapeType.ToString(),
                Path = (Path)BaseGeometry
            };
            return geometry;
        }

        public override List<int> GetControlPoints()
        {
            // Returns the BezierInfos list itself rather than a copy.
            return BezierInfos.ControlIndex;
        }

        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            if (saveInfo.Geometry == null)
            {
                return;
            }
            BezierInfos bezierInfos;
            // The parsed Bezier data replaces the current data before the key points are set.
            var keyPoints = GeometryHelper.GetKeyPointsFromData(((CustomGeometry)saveInfo.Geometry).Path.Value, out bezierInfos);
            BezierInfos = bezierInfos;
            // A closing point that repeats the first point is dropped, so the first point appears
            // once.
            if (keyPoints.Count > 1 && keyPoints.First().Equals(keyPoints.Last()))
            {
                keyPoints.RemoveAt(keyPoints.Count - 1);
            }
            KeyPoints = new PointCollection(keyPoints);
        }

        public override void SetControlPoints(IList<int> points)
        {
            if (points == null)
            {
                return;
            }
            // A null list is ignored; otherwise the indexes are copied into a new list.
            BezierInfos.ControlIndex = points.ToList();
        }

        public override void SetSymmetry()
        {
            IsMirror = !IsMirror;
            SetKeypointsSymmetry();

            // Redraw is skipped when there are no key points.
            if (KeyPoints.Count > 0)
            {
                RedrawGeometry();
            }
        }
    }
}
