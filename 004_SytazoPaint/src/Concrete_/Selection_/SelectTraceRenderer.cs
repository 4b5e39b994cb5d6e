/*
 * Draws the eraser's trail on a slide by keeping one SelectorTraceAdorner in the adorner layer of
 * the slide's render source. InitTraceAdorner replaces any existing adorner, EraserStart and
 * Erasing feed points to it, and EraseEnd removes it. The current slide is shared state: every
 * call updates it, and the AdornerLayer lookup follows it. InitTraceAdorner has to run before
 * EraserStart, which uses the adorner without a null check.
 */
using System.Windows;
using System.Windows.Documents;

namespace Sytazo.Paint.Concrete_.Selection_
{
    public class SelectTraceRenderer
    {
        private Slide _currentSlide;

        // 轨迹
        public SelectorTraceAdorner TraceAdorner { get; private set; }

        /// <summary>
        /// Resolved again on each access from the current slide, so it follows whichever slide the
        /// last call set.
        /// </summary>
        private AdornerLayer AdornerLayer => AdornerLayer.GetAdornerLayer(Board.GetRenderSource(_currentSlide));

        public void InitTraceAdorner(Slide targetSlide, string id = null)
        {
            _currentSlide = targetSlide;
            ClearTraceAdorner();
            TraceAdorner = new SelectorTraceAdorner(Board.GetRenderSource(targetSlide), id);
            AdornerLayer.Add(TraceAdorner);
        }

        /// <summary>
        /// 橡皮擦开始
        /// </summary>
        /// <param name="targetSlide">目标幻灯片</param>
        /// <param name="point">屏幕坐标</param>
        /// <param name="isTouch">是否使用触控擦除</param>
        public void EraserStart(Slide targetSlide, Point point, bool isTouch)
        {
            this._currentSlide = targetSlide;
            if (isTouch)
            {
                TraceAdorner.AddTracePoint(point);
            }
            else
            {
                // Mouse input adds rectangle points; the true flag marks the first point of a
                // stroke, and Erasing passes false for the points after it.
                TraceAdorner.AddRectPoint(point, true);
            }
        }

        public void Erasing(Slide targetSlide,Point point, bool isTouch)
        {
            // 如果擦除器开始擦除时因为幻灯片关闭阻止执行了 InitTraceAdorner
            // 那么 TraceAdorner 将会为 null ，需要在此进行检查。
            if (TraceAdorner == null) return;
            this._currentSlide = targetSlide;
            if (isTouch)
            {
                TraceAdorner.AddTracePoint(point);
            }
            else
            {
                TraceAdorner.AddRectPoint(point, false);
            }
        }

        public void EraseEnd()
        {
            ClearTraceAdorner();
        }

        /// <summary>
        ///  清除图层上的轨迹adorner
        /// </summary>
        public void ClearTraceAdorner()
        {
            if (TraceAdorner != null && AdornerLayer != null)
            {
                AdornerLayer.Remove(TraceAdorner);
                TraceAdorner = null;
            }
        }
    }
}
