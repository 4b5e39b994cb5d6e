/*
 * Keeps a selection frame's bounds in step with the layout of the elements it surrounds.
 * StartWatching subscribes a handler to each element's LayoutUpdated event. The handler does
 * nothing while no frame is set or while the frame reports a transform in progress. Otherwise it
 * recomputes the elements' combined bounds relative to the slide and writes them to the frame. A
 * FrequencyLimit throttles this: when it reports over limit, the update is deferred to a restarted
 * dispatcher task instead of running at once.
 */
using System;
using System.Linq;
using System.Windows;
using Sytazo.Paint.Pages;
using Sytazo.Windows;
using Sytazo.Windows.Controls;

namespace Sytazo.Paint.Selectors
{
    class BoundsWatcher
    {
        /// <summary>
        /// Runs UpdateBounds later on the dispatcher. Because each throttled layout pass restarts
        /// it, a burst of passes ends in one deferred update.
        /// </summary>
        private readonly DispatcherTask _delayUpdateBoundsTask;
        /// <summary>
        /// Counted once per update that passes the load check in UpdateBounds; the handler asks it
        /// whether to defer instead of updating now.
        /// </summary>
        private readonly FrequencyLimit _frequency = new FrequencyLimit(100);
        /// <summary>
        /// 构造器
        /// </summary>
        public BoundsWatcher()
        {
            _delayUpdateBoundsTask = new DispatcherTask(UpdateBounds);
        }

        /// <summary>
        /// watching的Slide
        /// </summary>
        public Slide Slide { get; set; }
        /// <summary>
        /// watching的TransformFrame
        /// </summary>
        public TransformFrame Frame { get; set; }
        /// <summary>
        /// 参与watching的Elements
        /// </summary>
        public IElement[] Elements { get; set; }

        /// <summary>
        /// 开始Watching
        /// </summary>
        public void StartWatching()
        {
            // Elements must be set and non-null first, and Cast throws if any element is not a
            // UIElement.
            foreach (UIElement element in this.Elements.Cast<UIElement>())
            {
                element.LayoutUpdated += this.OnElementLayoutUpdated;
            }
        }
        /// <summary>
        /// 结束Watching
        /// </summary>
        public void StopWatching()
        {
            foreach (UIElement element in this.Elements.Cast<UIElement>())
            {
                // Removes the same handler that StartWatching added. Call it before Elements is
                // replaced, or the old elements stay subscribed.
                element.LayoutUpdated -= this.OnElementLayoutUpdated;
            }
        }

        /// <summary>
        /// element LayoutUpdated事件的动态绑定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnElementLayoutUpdated(object sender, EventArgs e)
        {
            if (null == this.Frame)
            {
                return;
            }
            // No bounds are written from layout passes while the frame reports that a transform is
            // in progress.
            if (this.Frame.IsTransforming)
            {
                return;
            }
            if (this._frequency.IsOverLimit)
            {
                // Defers instead of dropping the update, so the frame still ends at the final
                // bounds after a burst of layout passes.
                this._delayUpdateBoundsTask.Restart();
                return;
            }
            this.UpdateBounds();
        }

        /// <summary>
        /// 更新Bounds
        /// </summary>
        private void UpdateBounds()
        {
            if (this.Elements == null)
            {
                return;
            }

            // Skips until every FrameworkElement among the elements is loaded. Elements that are
            // not FrameworkElements are not checked.
            if (this.Elements.OfType<FrameworkElement>().Any(x => x.IsLoaded == false))
            {
                return;
            }
            Rect bounds = this.Elements.GetBounds(this.Slide).ToRect(this.Elements.GetBoardState());

            // NaN or infinite coordinates leave the frame's previous bounds in place.
            if(this.IsValidBounds(bounds))
            {
                this.Frame.Bounds = this.Elements.GetBounds(this.Slide).ToRect(this.Elements.GetBoardState());
            }

            // Counted even when the bounds were invalid, but not when an early return above was
            // taken.
            this._frequency.Count();
        }

        /// <summary>
        /// 验证Bounds是合法数值（防止NaN等等情况出现导致的异常）
        /// </summary>
        /// <param name="bounds"></param>
        /// <returns></returns>
        private bool IsValidBounds(Rect bounds)
        {
            return IsValidDouble(bounds.X)
                   && IsValidDouble(bounds.Y)
                   && IsValidDouble(bounds.Width)
                   && IsValidDouble(bounds.Height);
        }

        /// <summary>
        /// 验证数值是合法数值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool IsValidDouble(double value)
        {
            // NaN, +∞ and −∞ are rejected. Zero and negative finite values pass, so an empty-width
            // rect is accepted.
            return !double.IsNaN(value) && !double.IsInfinity(value);
        }
    }
}
