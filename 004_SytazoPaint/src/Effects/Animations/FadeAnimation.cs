/*
 * Animates the owner's Opacity from StartOpacity to EndOpacity and puts the original opacity back
 * when the animation completes. Both bounds are clamped to the range 0 to 1 when assigned, default
 * to 0 and 1, and are written to and read from save info. InitializeStoryboard records
 * Owner.Opacity in _oldOpacity before filling CustomStoryboard. OnCompleted clears the opacity
 * animation and restores that value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Sytazo.IO;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// 渐变动画
    /// </summary>
    public class FadeAnimation : DirectAnimation
    {
        /// <summary>
        /// Starts at 0, so a default fade goes from invisible to fully opaque.
        /// </summary>
        private double _startOpcaity;

        private double _endOpcaity = 1;

        /// <summary>
        /// Owner's opacity at the most recent InitializeStoryboard call; each call overwrites it.
        /// </summary>
        private double _oldOpacity;

        /// <summary>
        /// 获取或设置开始时的不透明度
        /// </summary>
        public double StartOpacity
        {
            get { return _startOpcaity; }
            set
            {
                // Out-of-range values are clamped, not rejected: 1.5 stores 1 and -0.2 stores 0.
                // The change test uses the raw value, so setting 1.5 while the value is already 1
                // still raises the change notification.
                if (Math.Abs(_startOpcaity - value) > double.Epsilon)
                {
                    if (value < 0)
                    {
                        _startOpcaity = 0;
                    }
                    else if (value > 1)
                    {
                        _startOpcaity = 1;
                    }
                    else
                    {
                        _startOpcaity = value;
                    }
                    OnPropertyChanged("StartOpacity");
                }
            }
        }

        /// <summary>
        /// 获取或设置结束时的不透明度
        /// </summary>
        public double EndOpacity
        {
            get { return _endOpcaity; }
            set
            {
                // Clamped the same way as StartOpacity.
                if (Math.Abs(_endOpcaity - value) > double.Epsilon)
                {
                    if (value < 0)
                    {
                        _endOpcaity = 0;
                    }
                    else if (value > 1)
                    {
                        _endOpcaity = 1;
                    }
                    else
                    {
                        _endOpcaity = value;
                    }
                    OnPropertyChanged("EndOpacity");
                }
            }
        }

        internal FadeAnimation()
        {
        }

        /// <summary>
        /// 使用给定的拥有者初始化<see cref="FadeAnimation"/>类的一个新实例.
        /// </summary>
        /// <param name="owner">使用动画的元素.</param>
        public FadeAnimation(UIElement owner)
            : base(owner)
        {
        }

        /// <summary>
        /// 初始化本动画的故事板.
        /// </summary>
        protected override void InitializeStoryboard()
        {
            // Read before the storyboard runs so that OnCompleted can restore it.
            _oldOpacity = Owner.Opacity;
            // From is set explicitly, so the fade starts at StartOpacity whatever the owner's
            // current Opacity is.
            var animation = new DoubleAnimation
                            {
                                From = StartOpacity,
                                To = EndOpacity,
                                Duration = Duration,
                                AccelerationRatio = AccelerationRatio,
                                DecelerationRatio = DecelerationRatio
                            };
            Storyboard.SetTarget(animation, Owner);
            Storyboard.SetTargetProperty(animation, new PropertyPath("Opacity"));
            CustomStoryboard.Children.Clear();
            CustomStoryboard.Children.Add(animation);
        }

        protected override void OnCompleted()
        {
            // Removing the Opacity animation first lets the assignment below take effect instead
            // of the animated value being kept.
            Owner.BeginAnimation(UIElement.OpacityProperty, null);
            Owner.Opacity = _oldOpacity;
            base.OnCompleted();
        }

        /// <summary>
        /// 获取需要被序列化的中间对象
        /// </summary>
        protected override AnimationSaveInfo GetSaveInfoData()
        {
            var data = base.GetSaveInfoData();
            data.Start = StartOpacity;
            data.End = EndOpacity;
            return data;
        }

        /// <summary>
        /// 用指定的信息设置数据
        /// </summary>
        /// <param name="saveInfo">需要反序列化的中间对象</param>
        protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
            // Each bound is replaced only if present, and it goes through the setter, so saved
            // values are clamped too.
            if (saveInfo.Start != null)
            {
                StartOpacity = saveInfo.Start.Value;
            }
            if (saveInfo.End != null)
            {
                EndOpacity = saveInfo.End.Value;
            }

            base.SetSaveInfoData(saveInfo);
        }
    }
}
