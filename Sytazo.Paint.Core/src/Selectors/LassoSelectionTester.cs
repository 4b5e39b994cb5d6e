/*
 * Decides which elements of the mode's current slide a freehand lasso selects. Pointer points
 * accumulate in a Lasso. GetSelectionResult keeps hit-test-visible elements whose bounds intersect
 * the lasso bounds and any of whose hit-test points fall inside. On the first element that passes
 * the bounds test, the lasso is checked for being nearly straight; if so, a thin rectangle lasso
 * along it is also used for point tests. Reset clears both lassos and the preprocessing flag
 * between gestures.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Paint.BoardModes;
using Point = System.Windows.Point;

namespace Sytazo.Paint.Selectors
{
    /// <summary>
    /// 套索选择
    /// </summary>
    internal sealed class LassoSelectionTester
    {
        private readonly Mode _selectorMode;
        private readonly Lasso _lasso = new Lasso();
        /// <summary>
        /// Set once preprocessing has run; it is cleared only by Reset.
        /// </summary>
        private bool _isLassoPreprocessed;
        private Lasso _rectangleLasso;

        /// <summary>
        /// 公共构造器
        /// </summary>
        /// <param name="selectorMode"></param>
        public LassoSelectionTester(Mode selectorMode)
        {
            _selectorMode = selectorMode;
        }

        /// <summary>
        /// 获取套索选择结果
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IElement> GetSelectionResult()
        {
            // Lazy: each enumeration re-runs the hit tests. The cast throws for any element that
            // is not a UIElement.
            return _selectorMode.CurrentSlide.Elements.Where(x => ((UIElement)x).IsHitTestVisible && LassoHitTest(x));
        }

        /// <summary>
        /// 添加点到套索
        /// </summary>
        /// <param name="p"></param>
        public void AddPointToLasso(Point p)
        {
            _lasso.AddPoint(p);
        }

        /// <summary>
        /// 重置
        /// </summary>
        public void Reset()
        {
            _lasso.Reset();
            _rectangleLasso = null;
            _isLassoPreprocessed = false;
        }

        /// <summary>
        /// 逻辑：如果套索边框已经和Element边框相交
        /// 1. 如果是直线，转为矩形，是一个很小的优化
        /// 2. 对Element的每一个Hit点进行hittest，如果有任意一个点被命中则可以被选中
        /// </summary>
        bool LassoHitTest(IElement element)
        {
            // A cheap bounds rejection, done before any per-point test and before preprocessing.
            if (!element.GetBounds(_selectorMode.CurrentSlide).IntersectsWith((SlideRect)_lasso.Bounds))
            {
                return false;
            }
            // Runs once per gesture. Points added afterwards do not redo the straightness check
            // until Reset.
            if (!_isLassoPreprocessed)
            {
                this.Preprocess();
                _isLassoPreprocessed = true;
            }
            return
                element.GetHitTestPoints(_selectorMode.CurrentSlide)
                    .Select(x => (Point)x)
                    .Any(HitTest);
        }

        private bool HitTest(Point point)
        {
            // A point counts as hit if either the freehand lasso or the rectangle built from it
            // contains it.
            return _lasso.Contains(point) || (_rectangleLasso != null && _rectangleLasso.Contains(point));
        }

        /// <summary>
        /// 预处理
        /// </summary>
        private void Preprocess()
        {
            // Lasso counts as straight when every point lies within 0.13 of the stroke's length
            // from its chord; for a 100-unit stroke, that is within 13 units.
            if (_lasso.IsLinearLasso())
            {
                _rectangleLasso = _lasso.ConvertToRectanglesLasso();
            }
        }
    }
}
