/*
 * Plays an animation by drawing its frames directly. Begin attaches an AnimationAdorner over the
 * owner in its adorner layer and starts a DispatcherTimer. Each tick invalidates the adorner,
 * whose render callback reaches the derived OnRendering with the drawing context and a size. Time
 * is counted by adding the timer interval on every tick. Once ElapsedTime passes Duration, Stop
 * stops the timer, removes the adorner and raises Completed, and the _isAnimating flag keeps it
 * from doing so twice.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// 表示一个附加在控件上的动画
    /// </summary>
    public abstract class AttachedAnimation : Animation
    {
        #region 渲染时

        /// <summary>
        /// 当渲染时
        /// </summary>
        /// <param name="drawingContext">绘制上下文</param>
        /// <param name="size">动画显示大小</param>
        protected abstract void OnRendering(DrawingContext drawingContext, Size size);

        #endregion
        
        #region 计时器的时间间隔

        /// <summary>
        /// 获取或设置计时器的时间间隔
        /// </summary>
        protected TimeSpan TimerInterval
        {
            get => this._timer.Interval;
            set
            {
                // The comparison happens before clamping; a negative value becomes 40 ms, the same
                // as the constructor default.
                if (value == this._timer.Interval) return;
                if (value.TotalMilliseconds < 0) value = TimeSpan.FromMilliseconds(40);
                this._timer.Interval = value;
                OnPropertyChanged(nameof(TimerInterval));
            }
        }

        #endregion
        
        #region 流逝时间

        /// <summary>
        /// 获取或设置流逝时间
        /// </summary>
        protected TimeSpan ElapsedTime { get; set; }

        #endregion
        
        #region 渲染时

        /// <summary>
        /// 当渲染时
        /// </summary>
        /// <param name="drawingContext">绘制上下文</param>
        private void Adorner_OnRendering(DrawingContext drawingContext)
        {
            // Forwards the frame to the derived drawing code, passing the size the adorner reports
            // for its element.
            this.OnRendering(drawingContext, this._adorner.GetElementDesiredSize());
        }

        #endregion

        #region 释放资源

        /// <summary>
        /// 释放资源
        /// </summary>
        private void FreeResources()
        {
            // Resets the clock so a restarted run counts from zero; Begin calls this to clear any
            // earlier run.
            this.ElapsedTime = TimeSpan.FromMilliseconds(0);
            if(this._adorner != null)
            {
                // Detaches the overlay from the layer it was added to. Both references are
                // dropped, so the next Begin creates fresh ones.
                this._adornerLayer.Remove(this._adorner);
                this._adorner = null;
                this._adornerLayer = null;
            }
        }

        #endregion

        #region 计时器滴答时

        /// <summary>
        /// 当计时器滴答时
        /// </summary>
        /// <param name="sender">事件的发送者</param>
        /// <param name="e">附加参数</param>
        protected virtual void OnTimerTick(object sender, EventArgs e)
        {
            // Requests a redraw, which leads to OnRendering for the next frame.
            this._adorner.InvalidateVisual();

            // Elapsed time counts ticks, not wall-clock time. With the default 40 ms interval and
            // a 500 ms Duration, ElapsedTime is 480 ms after 12 ticks and 520 ms after 13, so the
            // thirteenth tick stops the run.
            this.ElapsedTime += this.TimerInterval;
            if(this.ElapsedTime > this.Duration) this.Stop();
        }

        #endregion

        #region AttachedAnimation()

        /// <summary>
        /// 初始化类<see cref="AttachedAnimation"/>的新实例。
        /// </summary>
        protected AttachedAnimation()
        {
            // 40 ms per tick is 25 frames per second, the value of DefaultFrameRate.
            this._timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(40) };
            this._timer.Tick += OnTimerTick;
        }

        #endregion

        #region AttachedAnimation(FrameworkElement owner)

        /// <summary>
        /// 初始化类<see cref="AttachedAnimation"/>的新实例。
        /// </summary>
        /// <param name="owner">此动画的所有者</param>
        protected AttachedAnimation(FrameworkElement owner) : base(owner)
        {
            this._timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(40) };
            this._timer.Tick += OnTimerTick;
        }

        #endregion
        
        #region 开始

        /// <summary>
        /// 开始播放动画
        /// </summary>
        public override void Begin()
        {
            this.Begin(true);
        }

        private void Begin(bool isNeedAudio)
        {
            // Clears any adorner left from an earlier run and resets ElapsedTime before attaching
            // a new one.
            this.FreeResources();
            this._adorner = AnimationAdorner.Create(this.Owner as FrameworkElement);
            // The render callback is hooked before the adorner joins the layer, so its first
            // render already reaches OnRendering.
            this._adorner.OnRendering += this.Adorner_OnRendering;
            // Owner must sit in a visual tree that has an adorner layer above it; GetAdornerLayer
            // returns null otherwise.
            this._adornerLayer = AdornerLayer.GetAdornerLayer(this.Owner);
            this._adornerLayer.Add(this._adorner);
            this._timer.Start();
            this._isAnimating = true;
            if(isNeedAudio) this.PlayAudio();
        }
        #endregion

        #region 停止动画

        /// <summary>
        /// 停止动画
        /// </summary>
        public override void Stop()
        {
            // Guards against a second Stop, such as one from the tick handler after an external
            // Stop, which would raise Completed again.
            if (!this._isAnimating) return;

            this._timer.Stop();
            this.FreeResources();
            this.OnCompleted();
        }

        #endregion

        #region 开始(无音频)

        /// <summary>
        /// 开始播放动画(无音频)
        /// </summary>
        public override void BeginWithoutAudio()
        {
            this.Begin(false);
        }

        #endregion

        #region 完成时

        /// <summary>
        /// 动画播放完成时
        /// </summary>
        protected override void OnCompleted()
        {
            // The flag is cleared before Completed handlers run, so a handler may call Begin
            // again.
            this._isAnimating = false;
            base.OnCompleted();
        }

        #endregion

        #region 装饰器

        /// <summary>
        /// 装饰器
        /// </summary>
        private AnimationAdorner _adorner;

        #endregion

        #region 装饰器层

        /// <summary>
        /// 装饰器层
        /// </summary>
        private AdornerLayer _adornerLayer;

        #endregion

        #region 计时器

        /// <summary>
        /// 计时器
        /// </summary>
        private readonly DispatcherTimer _timer;

        #endregion

        #region 默认帧率

        /// <summary>
        /// 默认帧率
        /// </summary>
        private const double DefaultFrameRate = 25;

        #endregion

        #region 指示是否播放中

        /// <summary>
        /// 指示是否播放中
        /// </summary>
        private bool _isAnimating;

        #endregion
    }
}
