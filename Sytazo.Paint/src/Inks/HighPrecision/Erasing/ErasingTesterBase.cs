/*
 * Turns a subclass's current eraser area into erase results for two kinds of content: stroke
 * points and element geometry. Subclasses update the area in Move and answer the point, bounds and
 * geometry questions. CheckCanEraseTest gates both tests, so nothing is erased before the area
 * exists.
 */
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

namespace Sytazo.Paint.Inks.HighPrecision.Erasing
{
    /// <summary>
    /// 橡皮擦范围测试的公共部分：子类给出橡皮擦当前扫过的范围，这里据此擦笔迹的点或元素的几何
    /// </summary>
    public abstract class ErasingTesterBase : IErasingTester
    {
        /// <summary>
        /// 擦掉落在橡皮擦范围内的点，剩下连续的点各成一笔；没有擦到时返回 false 和空
        /// </summary>
        public (bool, IEnumerable<Stroke>) EraseTest(Stroke stroke)
        {
            // The bounds check is a quick reject. After it, points are tested one by one at their
            // positions only.
            if (!CheckCanEraseTest() || !stroke.GetBounds().IntersectsWith(GetCurrentBounds()))
            {
                return (false, null);
            }

            var pieces = new List<Stroke>();
            StylusPointCollection run = null;
            bool erased = false;
            foreach (StylusPoint stylusPoint in stroke.StylusPoints)
            {
                // Example: points P0..P5 with P2 and P3 inside the eraser give the pieces [P0, P1]
                // and [P4, P5].
                if (CheckErasedPoint(stylusPoint.ToPoint()))
                {
                    erased = true;
                    AddPiece(pieces, run, stroke);
                    run = null;
                    continue;
                }

                // A run is started lazily with the stroke's point description, so pieces keep the
                // same point properties.
                run ??= new StylusPointCollection(stroke.StylusPoints.Description);
                run.Add(stylusPoint);
            }

            if (!erased)
            {
                // When nothing was erased, the built run is dropped and the caller keeps the
                // original stroke.
                return (false, null);
            }

            AddPiece(pieces, run, stroke);
            return (true, pieces);
        }

        /// <summary>
        /// 从元素的几何里减去橡皮擦的范围，<paramref name="slideToElementTransfrom"/> 把页面坐标换到元素坐标
        /// </summary>
        public (bool, Geometry) EraseTest(Geometry elementGeometry, Transform slideToElementTransfrom)
        {
            if (!CheckCanEraseTest())
            {
                return (false, elementGeometry);
            }

            // The clone takes the transform, so the subclass's geometry stays in slide
            // coordinates.
            Geometry eraserGeometry = GetEraserGeometry().Clone();
            eraserGeometry.Transform = slideToElementTransfrom;
            if (!eraserGeometry.Bounds.IntersectsWith(elementGeometry.Bounds)
                || elementGeometry.FillContainsWithDetail(eraserGeometry) == IntersectionDetail.Empty)
            {
                return (false, elementGeometry);
            }

            return (true, Geometry.Combine(elementGeometry, eraserGeometry, GeometryCombineMode.Exclude, null));
        }

        public abstract void Move(in EraserTouchEventArgs eraserTouchEventArgs);

        /// <summary>
        /// 点是否在橡皮擦当前扫过的范围内
        /// </summary>
        protected abstract bool CheckErasedPoint(Point point);

        /// <summary>
        /// 橡皮擦当前扫过的范围的外接矩形
        /// </summary>
        protected abstract Rect GetCurrentBounds();

        /// <summary>
        /// 橡皮擦是否已有范围可以测试
        /// </summary>
        protected abstract bool CheckCanEraseTest();

        /// <summary>
        /// 橡皮擦当前扫过的范围（页面坐标）
        /// </summary>
        protected abstract Geometry GetEraserGeometry();

        private static void AddPiece(List<Stroke> pieces, StylusPointCollection run, Stroke stroke)
        {
            // A null or empty run adds nothing, so an erased first or last point, or two erased
            // points in a row, leave no empty stroke.
            if (run is { Count: > 0 })
            {
                // Each piece gets its own copy of the drawing attributes instead of sharing the
                // original stroke's.
                pieces.Add(new Stroke(run, stroke.DrawingAttributes.Clone()));
            }
        }
    }
}
