/*
 * Slide transition built on a SlideInTransitionEffect. Before each storyboard build,
 * ApplyEffectAndDirection puts the transparent brush into OldImage for In, or into Input for Out.
 * It also maps Orientation onto the effect's SlideDirection. The base class then installs the
 * effect and animates Progress, and Orientation and Effect are saved alongside the base progress
 * values.
 */
using System.Windows;
using Sytazo.Storage;
using Microsoft.Expression.Media.Effects;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// 表示一个滑动动画
    /// </summary>
    public class SlideEffectAnimation : EffectAnimation
    {
        #region 方向

        /// <summary>
        /// 获取或设置方向
        /// </summary>
        public AnimationOrientation Orientation
        {
            get => this._orientation;
            set
            {
                if (this._orientation != value)
                {
                    this._orientation = value;
                    OnPropertyChanged(nameof(Orientation));
                }
            }
        }
        private AnimationOrientation _orientation;

        #endregion

        #region 动画作用

        /// <summary>
        /// 获取或设置动画作用
        /// </summary>
        protected AnimationEffect Effect
        {
            // Protected, unlike Orientation: outside derived classes it changes only through
            // SetSaveInfo.
            get => this._effect;
            set
            {
                if (this._effect != value)
                {
                    this._effect = value;
                    OnPropertyChanged(nameof(Effect));
                }
            }
        }
        private AnimationEffect _effect;

        #endregion

        #region SlideEffectAnimation()

        /// <summary>
        /// 初始化类<see cref="SlideEffectAnimation"/>的新实例。
        /// </summary>
        internal SlideEffectAnimation()
        {
            Initialize();
        }

        #endregion

        #region SlideEffectAnimation(UIElement owner)

        /// <summary>
        /// 初始化类<see cref="SlideEffectAnimation"/>的新实例。
        /// </summary>
        /// <param name="owner">此动画的所有者</param>
        public SlideEffectAnimation(UIElement owner) : base(owner)
        {
            Initialize();
        }

        #endregion

        #region 初始化动画

        /// <summary>
        /// 初始化一个数据动画
        /// </summary>
        protected override void InitializeStoryboard()
        {
            // Effect and direction are applied first, so the effect is configured before the base
            // assigns it to Owner.Effect and starts Progress.
            this.ApplyEffectAndDirection();
            base.InitializeStoryboard();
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
            // Adds the slide settings on top of the progress values written by the base.
            saveInfo.Effect = this.Effect;
            saveInfo.Orientation = this.Orientation;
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
            // Each setting is applied only when present in the save info.
            if(saveInfo.Effect.HasValue) Effect = saveInfo.Effect.Value;
            if(saveInfo.Orientation.HasValue) Orientation = saveInfo.Orientation.Value;

            base.SetSaveInfoData(saveInfo);
        }

        #endregion

        #region 初始化

        /// <summary>
        /// 初始化
        /// </summary>
        private void Initialize()
        {
            #region 基本参数设置
            // Only the effect object is created here; brushes and direction are applied at each
            // start.
            this.TransitionEffect = new SlideInTransitionEffect();
            #endregion
        }
        #endregion

        #region 应用动画类型与方向

        /// <summary>
        /// 应用动画类型与方向
        /// </summary>
        private void ApplyEffectAndDirection()
        {
            // 当前的特效转换动画
            var effect = (SlideInTransitionEffect)this.TransitionEffect;

            #region 选择动画类型
            // In hides the old image with the transparent brush, and Out replaces the input with
            // it. Any other value leaves both untouched.
            switch (this.Effect)
            {
                case AnimationEffect.In:  this.TransitionEffect.OldImage = this.TransparentBrush;
                    break;
                case AnimationEffect.Out: this.TransitionEffect.Input = this.TransparentBrush;
                    break;
            }
            #endregion

            #region 选择方向
            // The diagonal orientations fall back to vertical slides: LeftTopToRightBottom slides
            // top to bottom and RightBottomToLeftTop bottom to top. Unlisted values keep the
            // direction from the previous run.
            switch (this.Orientation)
            {
                case AnimationOrientation.LeftToRight: effect.SlideDirection = SlideDirection.LeftToRight;
                    break;
                case AnimationOrientation.RightToLeft: effect.SlideDirection = SlideDirection.RightToLeft;
                    break;
                case AnimationOrientation.TopToBottom: effect.SlideDirection = SlideDirection.TopToBottom;
                    break;
                case AnimationOrientation.BottomToTop: effect.SlideDirection = SlideDirection.BottomToTop;
                    break;
                case AnimationOrientation.LeftTopToRightBottom: effect.SlideDirection = SlideDirection.TopToBottom;
                    break;
                case AnimationOrientation.RightBottomToLeftTop: effect.SlideDirection = SlideDirection.BottomToTop;
                    break;
            }
            #endregion
        }
        #endregion
    }
}
