/*
 * Base for animations built as a WPF Storyboard that targets the owner. Derived classes fill
 * CustomStoryboard in InitializeStoryboard, which Begin calls before every start. Either the
 * storyboard's Completed event or Stop then ends the run through OnCompleted. Every
 * PropertyChanged notification copies BeginTime onto the storyboard, so a begin delay set at any
 * time applies to the next start.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// 表示一个直接处理UI部分动画
    /// </summary>
    public abstract class DirectAnimation : Animation
    {
        #region 动画宿主

        /// <summary>
        /// 动画宿主
        /// </summary>
        protected Storyboard CustomStoryboard { get; private set; }

        #endregion
        
        #region 初始化动画

        /// <summary>
        /// 初始化一个数据动画
        /// </summary>
        protected abstract void InitializeStoryboard();

        #endregion

        #region DirectAnimation()

        /// <summary>
        /// 初始化类<see cref="DirectAnimation"/>的新实例。
        /// </summary>
        protected DirectAnimation()
        {
            Initialize();
        }

        #endregion

        #region DirectAnimation(UIElement owner)

        /// <summary>
        /// 初始化类<see cref="DirectAnimation"/>的新实例。
        /// </summary>
        /// <param name="owner">此动画的所有者</param>
        protected DirectAnimation(UIElement owner) : base(owner)
        {
            Initialize();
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

        /// <summary>
        /// 开始
        /// </summary>
        /// <param name="isNeedAudio">是否播放音频</param>
        public void Begin(bool isNeedAudio)
        {
            // Rebuilding here lets the animations pick up the current Duration, ratios and derived
            // settings.
            this.InitializeStoryboard();
            this._isAnimating = true;
            // Begin without an argument relies on the targets set with Storyboard.SetTarget in the
            // derived builders.
            this.CustomStoryboard.Begin();
            if(isNeedAudio) this.PlayAudio();
        }
        #endregion

        #region 停止动画

        /// <summary>
        /// 停止动画
        /// </summary>
        public override void Stop()
        {
            this.StopAudio();
            // Stop on an idle animation only silences audio.
            if (!this._isAnimating) return;

            this.CustomStoryboard.Stop();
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
            // Completed handlers still see _isAnimating as true.
            base.OnCompleted();
            this._isAnimating = false;
        }

        #endregion

        #region 初始化
        
        /// <summary>
        /// 初始化
        /// </summary>
        private void Initialize()
        {
            // FillBehavior.Stop releases the animated values when the storyboard ends, so the
            // owner's properties fall back to their base values.
            this.CustomStoryboard = new Storyboard
            {
                FillBehavior = FillBehavior.Stop,
            };
            // Natural end of playback; the flag is cleared first, so a later Stop returns early.
            this.CustomStoryboard.Completed += delegate
            {
                this._isAnimating = false;
                this.OnCompleted();
            };
            // Any property change, not only BeginTime, reapplies BeginTime.
            this.PropertyChanged += DirectAnimation_PropertyChanged;

            // Property changes made in the base constructor came before this subscription, so
            // BeginTime is copied once here.
            this.ApplyBeginTime();
        }
        #endregion

        #region 当属性改变时

        /// <summary>
        /// 当属性改变时
        /// </summary>
        /// <param name="sender">事件的发送者</param>
        /// <param name="e">附加参数</param>
        private void DirectAnimation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.ApplyBeginTime();
        }

        #endregion

        #region 应用开始时间

        /// <summary>
        /// 应用开始时间
        /// </summary>
        private void ApplyBeginTime()
        {
            if(this.CustomStoryboard != null) this.CustomStoryboard.BeginTime = this.BeginTime;
        }

        #endregion

        #region 指示是否播放

        /// <summary>
        /// 指示是否播放
        /// </summary>
        private bool _isAnimating;

        #endregion
    }
}
