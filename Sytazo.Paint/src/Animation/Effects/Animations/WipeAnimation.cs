/*
 * Wipes an element in or out by sliding a two-stop linear gradient across its opacity mask. Effect
 * decides which stop is opaque, and ApplyOrientation sets the gradient axis. InitializeStoryboard
 * animates both stop offsets from 0 to 1, with the second stop leading and the first trailing by
 * the delay. The owner's previous mask is stored in an attached property on the owner itself and
 * restored in OnCompleted, and the save methods carry Effect and Orientation.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations
{
    /// <summary>
    /// 擦除动画.
    /// </summary>
    public class WipeAnimation : DirectAnimation
    {
        #region 公开属性

        /// <summary>
        /// 获取或设置擦除效果（擦除或显示）.
        /// </summary>
        public AnimationEffect Effect
        {
            get { return effect; }
            set
            {
                if (effect != value)
                {
                    effect = value;
                    OnPropertyChanged("Effect");
                }
            }
        }

        /// <summary>
        /// 获取或设置播放方向.
        /// </summary>
        [AnimationProperty(AnimationProperty.Orientation)]
        public AnimationOrientation Orientation
        {
            get { return orientation; }
            set
            {
                if (orientation != value)
                {
                    orientation = value;
                    OnPropertyChanged("Orientation");
                }
            }
        }

        private AnimationEffect effect;
        private AnimationOrientation orientation;

        #endregion

        #region 构造函数

        internal WipeAnimation() { }

        /// <summary>
        /// 初始化擦除动画对象.
        /// </summary>
        /// <param name="owner">动画所归属的元素.</param>
        public WipeAnimation(UIElement owner) : base(owner) { }

        #endregion

        #region Attached Property

        /// <summary>
        /// The saved mask lives on the owner rather than in this object, so several wipe animations
        /// on one element share a single saved mask. The first one to start records the real
        /// original, and the others leave it alone until OnCompleted clears it.
        /// </summary>
        public static readonly DependencyProperty OriginalOpacityMaskProperty =
            DependencyProperty.RegisterAttached("OriginalOpacityMask", typeof(Brush), typeof(WipeAnimation), new PropertyMetadata(null));

        public static void SetOriginalOpacityMask(DependencyObject element, Brush value)
        {
            element.SetValue(OriginalOpacityMaskProperty, value);
        }

        public static Brush GetOriginalOpacityMask(DependencyObject element)
        {
            return (Brush)element.GetValue(OriginalOpacityMaskProperty);
        }

        #endregion

        #region 公开方法

        protected override void InitializeStoryboard()
        {
            // Both stops start at offset 0, so the whole mask begins as the colour of the last
            // stop: transparent for In and white for Out.
            GradientStop openStop = new GradientStop(Colors.White, 0);
            GradientStop closeStop = new GradientStop(Colors.Transparent, 0);

            LinearGradientBrush watermarkMask = new LinearGradientBrush();
              
            switch (Effect)
            {
               // In puts the white stop first, so the stop animated after the delay is opaque;
               // Out swaps the order. Any other Effect leaves the brush without stops, and the
               // offset paths below then have nothing to target.
               case AnimationEffect.In:
                    watermarkMask.GradientStops.Add(openStop);
                    watermarkMask.GradientStops.Add(closeStop);
                    break;

                case AnimationEffect.Out:
                    watermarkMask.GradientStops.Add(closeStop);
                    watermarkMask.GradientStops.Add(openStop);
                    break;
            }

            ApplyOrientation(watermarkMask);

            // ReadLocalValue tells "never saved" apart from a saved null mask, so an owner with no
            // mask is still recorded and later restored as null.
            if (Owner.ReadLocalValue(OriginalOpacityMaskProperty) == DependencyProperty.UnsetValue)
            {
                SetOriginalOpacityMask(Owner, Owner.OpacityMask);
            }

            // 设置水印 OpacityMask.
            Owner.OpacityMask = watermarkMask;

            // 启动时加延迟，消除第一帧不正常显示的问题
            DelayTime = TimeSpan.FromMilliseconds(50);

            // This animates stop 0 from 0 to 1, starting after DelayTime; for In it is the white
            // stop, so everything before it becomes opaque. DelayTime is overwritten with 50 ms on
            // every build.
            DoubleAnimation doubleAnimation = new DoubleAnimation
            {
                BeginTime = DelayTime,
                Duration = Duration,
                From = 0,
                To = 1,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio,
            };

            // Stop 1 starts at once, so during play it runs ahead of stop 0, and the two form a
            // soft edge that ends with both at offset 1. For In, when stop 1 is at 0.6 and stop 0
            // at 0.5, the mask is opaque up to 0.5, fades until 0.6, and is transparent beyond.
            DoubleAnimation doubleAnimation2 = new DoubleAnimation
            {
                BeginTime = TimeSpan.FromMilliseconds(0),
                Duration = Duration,
                From = 0,
                To = 1,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio,
            };

            Storyboard.SetTarget(doubleAnimation, Owner);
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("OpacityMask.GradientStops[0].Offset"));

            Storyboard.SetTarget(doubleAnimation2, Owner);
            Storyboard.SetTargetProperty(doubleAnimation2, new PropertyPath("OpacityMask.GradientStops[1].Offset"));

            CustomStoryboard.Children.Clear();
            CustomStoryboard.Children.Add(doubleAnimation);
            CustomStoryboard.Children.Add(doubleAnimation2);
        }

        protected override void OnCompleted()
        {
            // 先移除 Storyboard 动画，再重置 OpacityMask，否则 OpacityMask 会保留水印动画停止那一刻的快照
            Owner.BeginAnimation(UIElement.OpacityMaskProperty, null);

            // 还原 OpacityMask.
            Owner.OpacityMask = GetOriginalOpacityMask(Owner);
            // Clearing the saved mask makes the next InitializeStoryboard record the owner's mask
            // afresh.
            Owner.ClearValue(OriginalOpacityMaskProperty);

            base.OnCompleted();
        }

        protected override AnimationSaveInfo GetSaveInfoData()
        {
            AnimationSaveInfo saveInfo = base.GetSaveInfoData();
            saveInfo.Effect = Effect;
            saveInfo.Orientation = Orientation;

            return saveInfo;
        }

        protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
            // Values absent from the save data leave the current Orientation and Effect unchanged.
            if (saveInfo.Orientation.HasValue == true)
            {
                Orientation = saveInfo.Orientation.Value;
            }

            if (saveInfo.Effect.HasValue == true)
            {
                Effect = saveInfo.Effect.Value;
            }

            base.SetSaveInfoData(saveInfo);
        }

        public void ApplyOrientation(LinearGradientBrush brush)
        {
            // Points are relative to the brush bounds, from 0 to 1 on each axis. Any orientation
            // not listed keeps the left-to-right axis from (0,0) to (1,0).
            Point start = new Point(0, 0);
            Point end = new Point(1, 0);

            switch (Orientation)
            {
                case AnimationOrientation.TopToBottom:
                    end = new Point(0, 1);
                    break;

                case AnimationOrientation.RightToLeft:
                    start = new Point(1, 0);
                    end = new Point(0, 0);
                    break;

                // For example, going from (0,1) to (0,0), an offset of 0.3 sits 70 percent of the
                // height down from the top, so the edge travels upward.
                case AnimationOrientation.BottomToTop:
                    start = new Point(0, 1);
                    end = new Point(0, 0);
                    break;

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

        #endregion
    }
}
