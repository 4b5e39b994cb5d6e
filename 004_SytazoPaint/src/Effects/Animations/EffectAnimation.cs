/*
 * Base for shader-transition animations. A derived class supplies the transition effect, and each
 * start swaps it in as the owner's Effect. The storyboard then animates its Progress from
 * StartProgress to EndProgress over Duration with the shared ratios. OnCompleted removes the
 * animation on Effect and restores the effect the owner had before. StartProgress and EndProgress
 * are kept in [0, 1] and stored in the save info as Start and End.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using Microsoft.Expression.Media.Effects;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// Concrete subclasses set TransitionEffect in their constructors; starting without one throws
    /// in InitializeStoryboard.
    /// </summary>
    public abstract class EffectAnimation : DirectAnimation
    {
        #region 开始进度

        /// <summary>
        /// 获取或设置动画进度开始位置（使用标准动画类的ProgressAnimation的变化范围为[0.0, 1.0]）
        /// </summary>
        protected double StartProgress
        {
            get => this._startProgress;
            set
            {
                // Values outside [0, 1] fall back to 0; e.g. 1.5 becomes 0, not 1.
                if (value < 0 || value > 1) value = this._defaultStartProgress;
                this._startProgress = value;
                // Raised on every assignment, even when the value is unchanged.
                OnPropertyChanged(nameof(StartProgress));
            }
        }
        private double _startProgress;

        #endregion

        #region 结束进度

        /// <summary>
        /// 获取或设置动画进度结束位置（使用标准动画类的ProgressAnimation的变化范围为[0.0, 1.0]）
        /// </summary>
        protected double EndProgress
        {
            get => this._endProgress;
            set
            {
                // Values outside [0, 1] fall back to 1; e.g. -0.2 becomes 1.
                if (value < 0 || value > 1) value = this._defaultEndProgress;
                this._endProgress = value;
                OnPropertyChanged(nameof(EndProgress));
            }
        }
        private double _endProgress;

        #endregion

        #region 转场特效

        /// <summary>
        /// 获取或设置转场特效
        /// </summary>
        protected TransitionEffect TransitionEffect { get; set; }

        #endregion

        #region 透明画刷

        /// <summary>
        /// 透明画刷
        /// </summary>
        protected ImageBrush TransparentBrush => new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Sytazo.Paint;component/Framework_/Effects/Animations/Resources/Transparent.png")));

        #endregion
        
        #region 默认开始进度

        /// <summary>
        /// 默认开始进度
        /// </summary>
        private readonly double _defaultStartProgress = 0;

        #endregion

        #region 默认结束进度

        /// <summary>
        /// 默认结束进度
        /// </summary>
        private readonly double _defaultEndProgress = 1;

        #endregion

        #region EffectAnimation()

        /// <summary>
        /// 初始化类<see cref="EffectAnimation"/>的新实例。
        /// </summary>
        protected EffectAnimation()
        {
            // Runs after the DirectAnimation constructor, so these setter calls already reapply
            // BeginTime through its PropertyChanged handler.
            this.Initilize();
        }

        #endregion

        #region EffectAnimation(UIElement owner)

        /// <summary>
        /// 初始化类<see cref="EffectAnimation"/>的新实例。
        /// </summary>
        /// <param name="owner">此动画的所有者</param>
        protected EffectAnimation(UIElement owner) : base(owner)
        {
            this.Initilize();
        }

        #endregion

        #region 初始化动画

        /// <summary>
        /// 初始化一个数据动画
        /// </summary>
        protected override void InitializeStoryboard()
        {
            // 抛出异常（）
            if(this.TransitionEffect == null) throw new NullReferenceException(nameof(TransitionEffect));

            #region 创建动画对象
            // 保存原始的特效对象
            this._oldEffect = this.Owner.Effect;
            // 设置自定义转场特效
            this.Owner.Effect = this.TransitionEffect;

            // 创建动画对象
            var animation = new DoubleAnimation
            {
                Duration = Duration,
                From = this.StartProgress,
                To = this.EndProgress,
                AccelerationRatio = this.AccelerationRatio,
                DecelerationRatio = this.DecelerationRatio,
            };

            // 设置动画与动画对象以及属性值的绑定关系
            Storyboard.SetTarget(animation, this.Owner);
            // The path goes through Owner.Effect, which now holds TransitionEffect, to its
            // Progress. E.g. StartProgress 0.2, EndProgress 1 and a 500 ms Duration move Progress
            // from 0.2 to 1 in half a second.
            Storyboard.SetTargetProperty(animation, new PropertyPath("Effect.Progress"));

            // 向动画容器添加动画
            this.CustomStoryboard.Children.Clear();
            // Clearing first keeps a single animation in the storyboard across repeated starts.
            this.CustomStoryboard.Children.Add(animation);
            #endregion
        }
        #endregion

        #region 完成时

        /// <summary>
        /// 动画播放完成时
        /// </summary>
        protected override void OnCompleted()
        {
            // 还原对象
            this.Owner.BeginAnimation(UIElement.EffectProperty, null);
            // Puts back the effect captured in InitializeStoryboard, after any animation clock on
            // EffectProperty has been cleared.
            this.Owner.Effect = this._oldEffect;
            base.OnCompleted();
        }

        #endregion

        #region 获取存储信息

        /// <summary>
        /// 获取存储信息
        /// </summary>
        /// <returns></returns>
        protected override AnimationSaveInfo GetSaveInfoData()
        {
            var saveInfo = base.GetSaveInfoData();
            // Stored as Start and End, which SetSaveInfoData reads back only when present.
            saveInfo.Start = this.StartProgress;
            saveInfo.End = this.EndProgress;

            return saveInfo;
        }

        #endregion

        #region 从存储信息中恢复设置

        /// <summary>
        /// 从存储信息中恢复设置
        /// </summary>
        /// <param name="saveInfo">存储信息</param>
        protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
            // Passed through the setters, so stored values outside [0, 1] revert to the defaults.
            if (saveInfo.Start.HasValue) this.StartProgress = saveInfo.Start.Value;
            if (saveInfo.End.HasValue) this.EndProgress = saveInfo.End.Value;

            base.SetSaveInfoData(saveInfo);
        }

        #endregion

        #region 初始化

        /// <summary>
        /// 初始化
        /// </summary>
        private void Initilize()
        {
            StartProgress = this._defaultStartProgress;
            // Default end of 1 means a full transition from the start.
            EndProgress = this._defaultEndProgress;
        }

        #endregion

        #region 旧的特效

        /// <summary>
        /// 旧的特效
        /// </summary>
        private Effect _oldEffect;

        #endregion
    }
}
