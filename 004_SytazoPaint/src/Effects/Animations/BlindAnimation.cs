/*
 * Plays a blinds transition by replacing the owner's OpacityMask with a repeating two-stop linear
 * gradient. It then animates both stop offsets to 1.0 in the inherited storyboard. Effect chooses
 * the starting offsets and which stop's animation is delayed, and Direction chooses the gradient
 * axis and so the band orientation. The owner's original mask is captured on the first build and
 * restored in OnCompleted. Effect and Direction are added to the save info.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Storage;
using TimeSpan = System.TimeSpan;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// 表示一个使用了透明画刷以及缩写类动画的动画
    /// </summary>
    public class BlindAnimation : DirectAnimation
    {
        #region 方向

        /// <summary>
        /// 获取或设置方向
        /// </summary>
        public AnimationDirection Direction
        {
            get => this._direction;
            set
            {
                if (this._direction != value)
                {
                    this._direction = value;
                    OnPropertyChanged(nameof(Direction));
                }
            }
        }
        private AnimationDirection _direction;

        #endregion
        
        #region 动画作用

        /// <summary>
        /// 获取或设置动画作用
        /// </summary>
        public AnimationEffect Effect
        {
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

        #region 旧的不透明蒙版

        /// <summary>
        /// 旧的不透明蒙版
        /// </summary>
        private Brush _oldOpacityMask;
        /// <summary>
        /// True while the owner carries this animation's mask. This keeps _oldOpacityMask holding
        /// the owner's own mask even when the storyboard is rebuilt before completion.
        /// </summary>
        private bool _maskApplied;

        #endregion

        #region BlindAnimation()

        /// <summary>
        /// 初始化类<see cref="BlindAnimation"/>的新实例。
        /// </summary>
        internal BlindAnimation()
        {
        }

        #endregion

        #region BlindAnimation(UIElement owner)

        /// <summary>
        /// 初始化类<see cref="BlindAnimation"/>的新实例。
        /// </summary>
        /// <param name="owner">此动画的所有者</param>
        public BlindAnimation(UIElement owner) : base(owner)
        {
        }

        #endregion

        #region 初始化动画

        /// <summary>
        /// 初始化一个数据动画
        /// </summary>
        protected override void InitializeStoryboard()
        {
            // The stops are inserted white, then transparent. The storyboard addresses them as
            // GradientStops[0] and [1], so this order must stay.
            var stop1 = new GradientStop
            {
                Offset = 0,
                Color = Colors.White
            };
            var stop2 = new GradientStop
            {
                Offset = 0.1,
                Color = Colors.Transparent
            };

            // Repeat spread tiles the short gradient vector across the whole element, giving a row
            // of identical bands instead of a single one.
            var brush = new LinearGradientBrush
            {
                MappingMode = BrushMappingMode.RelativeToBoundingBox,
                SpreadMethod = GradientSpreadMethod.Repeat,
                GradientStops = new GradientStopCollection { stop1, stop2 }
            };

            if (!_maskApplied)
            {
                _oldOpacityMask = Owner.OpacityMask;
                _maskApplied = true;
            }
            // A new brush is assigned on every build, so the animations below always target fresh
            // stops.
            Owner.OpacityMask = brush;

            // No From is set, so each animation starts at its stop's current offset, which the
            // Effect switch sets; both animations end at 1.0.
            var from = new DoubleAnimation
            {
                To = 1.0,
                Duration = Duration,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio,
            };
            var to = new DoubleAnimation
            {
                To = 1.0,
                Duration = Duration,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio,
            };

            // In: white at 0, transparent at 0.1, and the white stop's animation starts 20 ms
            // late. Out: the offsets are swapped and the transparent stop is delayed instead. Any
            // other Effect keeps the initial offsets with no delay.
            switch (Effect)
            {
                case AnimationEffect.In:
                    stop1.Offset = 0;
                    stop2.Offset = 0.1;
                    from.BeginTime = TimeSpan.FromMilliseconds(20);
                    break;
                case AnimationEffect.Out:
                    stop1.Offset = 0.1;
                    stop2.Offset = 0;
                    to.BeginTime = TimeSpan.FromMilliseconds(20);
                    break;
            }

            // The gradient vector spans a tenth of the bounding box, so the pattern repeats ten
            // times. Horizontal runs it along y, which produces horizontal bands; Vertical runs it
            // along x, which produces vertical bands.
            switch (Direction)
            {
                case AnimationDirection.Horizontal:
                    brush.StartPoint = new Point(0, 0);
                    brush.EndPoint = new Point(0, 0.1);
                    break;
                case AnimationDirection.Vertical:
                    brush.StartPoint = new Point(0, 0);
                    brush.EndPoint = new Point(0.1, 0);
                    break;
            }

            // Targeting Owner with a path through OpacityMask reaches the brush assigned above.
            Storyboard.SetTarget(from, Owner);
            Storyboard.SetTargetProperty(from, new PropertyPath("OpacityMask.GradientStops[0].Offset"));
            Storyboard.SetTarget(to, Owner);
            Storyboard.SetTargetProperty(to, new PropertyPath("OpacityMask.GradientStops[1].Offset"));

            // Clearing first keeps exactly these two animations when Begin runs repeatedly.
            CustomStoryboard.Children.Clear();
            CustomStoryboard.Children.Add(from);
            CustomStoryboard.Children.Add(to);
        }

        #endregion

        #region 完成时

        /// <summary>
        /// 动画播放完成时
        /// </summary>
        protected override void OnCompleted()
        {
            // Removes any animation clock on OpacityMask before putting the saved mask back. It
            // then clears the flag, so the next Begin captures the owner's mask again.
            Owner.BeginAnimation(UIElement.OpacityMaskProperty, null);
            Owner.OpacityMask = _oldOpacityMask;
            _maskApplied = false;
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
            // Both values are stored, including their defaults.
            saveInfo.Effect = this.Effect;
            saveInfo.Direction = this.Direction;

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
            // Only values present in the save info are applied; missing ones keep the current
            // settings.
            if (saveInfo.Direction.HasValue) Direction = saveInfo.Direction.Value;
            if (saveInfo.Effect.HasValue) Effect = saveInfo.Effect.Value;

            base.SetSaveInfoData(saveInfo);
        }

        #endregion
    }
}
