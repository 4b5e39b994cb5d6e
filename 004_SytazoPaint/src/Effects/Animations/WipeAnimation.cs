/*
 * Defines AnimationEffect, the In or Out choice the animations here read, and a linear wipe that
 * reveals or hides the owner through a two-stop gradient opacity mask. InitializeStoryboard orders
 * the white and transparent stops by Effect and points the gradient along Orientation through
 * ApplyOrientation. It installs the gradient as Owner.OpacityMask after saving the previous mask
 * once per run, then animates both stop offsets from 0 to 1 with a 50 ms lag between them.
 * OnCompleted clears the mask animation and restores the saved mask, and Effect and Orientation
 * round-trip through save info.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.IO;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// 执行操作动画
    /// </summary>
    public enum AnimationEffect
    {
        /// <summary>
        /// 入场动画
        /// </summary>
        In,

        /// <summary>
        /// 退场动画
        /// </summary>
        Out
    }

    /// <summary>
    /// 擦除动画
    /// </summary>
    public class WipeAnimation : DirectAnimation
    {
        private AnimationEffect _effect;

        private AnimationOrientation _orientation;

        /// <summary>
        /// Mask from before the first build of a run; OnCompleted restores it.
        /// </summary>
        private Brush _oldOpacityMask;

        /// <summary>
        /// Set on the first InitializeStoryboard call so that later builds keep the original mask;
        /// cleared by OnCompleted.
        /// </summary>
        private bool _maskApplied;

        /// <summary>
        /// 获取或设置执行动画的动作
        /// </summary>
        public AnimationEffect Effect
        {
            get { return _effect; }
            set
            {
                if (_effect != value)
                {
                    _effect = value;
                    OnPropertyChanged("Effect");
                }
            }
        }

        /// <summary>
        /// 获取或设置擦除方向
        /// </summary>
        public AnimationOrientation Orientation
        {
            get { return _orientation; }
            set
            {
                if (_orientation != value)
                {
                    _orientation = value;
                    OnPropertyChanged("Orientation");
                }
            }
        }

        internal WipeAnimation()
        {
        }

        /// <summary>
        /// 使用给定的拥有者初始化<see cref="WipeAnimation"/>类的一个新实例.
        /// </summary>
        /// <param name="owner">使用动画的元素.</param>
        public WipeAnimation(UIElement owner)
            : base(owner)
        {
        }

        /// <summary>
        /// 初始化本动画的故事板.
        /// </summary>
        protected override void InitializeStoryboard()
        {
            // Both stops start at offset 0, so the whole element takes the colour of the last stop
            // in the collection: transparent for In, white for Out.
            var gradientStop1 = new GradientStop(Colors.White, 0);
            var gradientStop2 = new GradientStop(Colors.Transparent, 0);

            var brush = new LinearGradientBrush();
            // The order of the stops sets the direction. For In the colour before stop 0 is white
            // and past stop 1 is transparent, so as the offsets move to 1 the opaque part grows
            // along the gradient. Out reverses the stops, so the transparent part grows instead.
            switch (Effect)
            {
                case AnimationEffect.In:
                    brush.GradientStops.Add(gradientStop1);
                    brush.GradientStops.Add(gradientStop2);
                    break;
                case AnimationEffect.Out:
                    brush.GradientStops.Add(gradientStop2);
                    brush.GradientStops.Add(gradientStop1);
                    break;
            }
            // Sets only StartPoint and EndPoint; the stops are left as added.
            ApplyOrientation(brush);

            if (!_maskApplied)
            {
                _oldOpacityMask = Owner.OpacityMask;
                _maskApplied = true;
            }
            Owner.OpacityMask = brush;
            // Stop 0 trails stop 1 by 50 ms. The gap between them is the soft blend band, and the
            // whole run lasts Duration plus 50 ms.
            var animation1 = new DoubleAnimation
                             {
                                 From = 0,
                                 To = 1,
                                 BeginTime = TimeSpan.FromMilliseconds(50),
                                 Duration = Duration,
                                 AccelerationRatio = AccelerationRatio,
                                 DecelerationRatio = DecelerationRatio
                             };
            var animation2 = new DoubleAnimation
                             {
                                 From = 0,
                                 To = 1,
                                 BeginTime = TimeSpan.FromMilliseconds(0),
                                 Duration = Duration,
                                 AccelerationRatio = AccelerationRatio,
                                 DecelerationRatio = DecelerationRatio
                             };
            // Indexes 0 and 1 are positions in GradientStops as added above, so they hold
            // different colours for In and Out while the timing stays the same.
            Storyboard.SetTarget(animation1, Owner);
            Storyboard.SetTargetProperty(animation1, new PropertyPath("OpacityMask.GradientStops[0].Offset"));
            Storyboard.SetTarget(animation2, Owner);
            Storyboard.SetTargetProperty(animation2, new PropertyPath("OpacityMask.GradientStops[1].Offset"));
            // Cleared first so that repeated builds do not accumulate animations.
            CustomStoryboard.Children.Clear();
            CustomStoryboard.Children.Add(animation1);
            CustomStoryboard.Children.Add(animation2);
        }

        protected override void OnCompleted()
        {
            // Drops the animations on OpacityMask, restores the saved mask and resets _maskApplied
            // for the next run.
            Owner.BeginAnimation(UIElement.OpacityMaskProperty, null);
            Owner.OpacityMask = _oldOpacityMask;
            _maskApplied = false;
            base.OnCompleted();
        }

        /// <summary>
        /// 获取需要被序列化的中间对象
        /// </summary>
        protected override AnimationSaveInfo GetSaveInfoData()
        {
            var data = base.GetSaveInfoData();

            data.Effect = Effect;
            data.Orientation = Orientation;

            return data;
        }

        /// <summary>
        /// 用指定的信息设置数据
        /// </summary>
        /// <param name="saveInfo">需要反序列化的中间对象</param>
        protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
            // Each setting is replaced only if present in the save info, Orientation before
            // Effect, and the base data is applied last.
            if (saveInfo.Orientation != null)
            {
                Orientation = saveInfo.Orientation.Value;
            }
            if (saveInfo.Effect != null)
            {
                Effect = saveInfo.Effect.Value;
            }

            base.SetSaveInfoData(saveInfo);
        }

        /// <summary>
        /// Maps Orientation onto gradient end points in the element's unit box; the gradient runs
        /// from start to end, which is the direction the wipe travels.
        /// </summary>
        private void ApplyOrientation(LinearGradientBrush brush)
        {
            // These defaults give a horizontal left-to-right gradient and are kept for any
            // Orientation not listed below.
            var start = new Point(0, 0);
            var end = new Point(1, 0);
            switch (Orientation)
            {
                case AnimationOrientation.TopToBottom:
                    end = new Point(0, 1);
                    break;
                case AnimationOrientation.RightToLeft:
                    start = new Point(1, 0);
                    end = new Point(0, 0);
                    break;
                case AnimationOrientation.BottomToTop:
                    start = new Point(0, 1);
                    end = new Point(0, 0);
                    break;
                // Example: LeftTopToRightBottom keeps start (0,0) and ends at (1,1), so the wipe
                // crosses the element diagonally.
                case AnimationOrientation.LeftTopToRightBottom:
                    end = new Point(1, 1);
                    break;
                case AnimationOrientation.RightTopToLeftBottom:
                    start = new Point(1, 0);
                    end = new Point(0, 1);
                    break;
                case AnimationOrientation.RightBottomToLeftTop:
                    start = new Point(1, 1);
                    end = new Point(0, 0);
                    break;
                case AnimationOrientation.LeftBottomToRightTop:
                    start = new Point(0, 1);
                    end = new Point(1, 0);
                    break;
            }

            brush.StartPoint = start;
            brush.EndPoint = end;
        }
    }
}
