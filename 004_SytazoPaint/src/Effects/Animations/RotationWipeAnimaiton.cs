/*
 * Reveals or hides the owner element with a soft-edged wipe that swings around its top-left
 * corner. InitializeStoryboard keeps the previous mask once per run and sets a linear gradient as
 * Owner.OpacityMask. The gradient is white at the left edge and transparent from a tenth of the
 * width on. A single DoubleAnimation on the gradient's rotation angle goes into CustomStoryboard.
 * OnCompleted clears the mask animation and restores the saved mask, and Effect picks the
 * direction of rotation and is kept in save info.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Sytazo.IO;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Microsoft.Expression.Media.Effects;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// 旋转擦除动画
    /// </summary>
    public class RotationWipeAnimaiton : DirectAnimation
    {
        private AnimationEffect _effect;

        private Brush _oldOpacityMask;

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

        internal RotationWipeAnimaiton()
        {
        }

        /// <summary>
        /// 使用给定的拥有者初始化<see cref="RotationWipeAnimaiton"/>类的一个新实例.
        /// </summary>
        /// <param name="owner">使用动画的元素.</param>
        public RotationWipeAnimaiton(UIElement owner)
            : base(owner)
        {
        }

        /// <summary>
        /// 初始化本动画的故事板.
        /// </summary>
        protected override void InitializeStoryboard()
        {
            var gradientStop1 = new GradientStop { Offset = 0, Color = Colors.White };
            var gradientStop2 = new GradientStop { Offset = 0.1, Color = Colors.Transparent };
            // The RotateTransform has no centre set, so it turns about (0,0); its Angle starts at
            // 0 and is the value the storyboard animates.
            var lineGradientBrush = new LinearGradientBrush
            {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(1, 0),
                Transform = new RotateTransform { Angle = 0},
                GradientStops = new GradientStopCollection { gradientStop1, gradientStop2 }
            };


            // Saved only on the first build of a run, so OnCompleted restores the original mask
            // rather than this gradient.
            if (!_maskApplied)
            {
                _oldOpacityMask = Owner.OpacityMask;
                _maskApplied = true;
            }
            Owner.OpacityMask = lineGradientBrush;

            var animation = new DoubleAnimation
            {
                Duration = Duration,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio
            };
            // In turns from 0 to -90 and Out from -90 to 0; any other value leaves From and To
            // unset.
            switch (Effect)
            {
                case AnimationEffect.In:
                    animation.From = 0;
                    animation.To = -90;
                    break;
                case AnimationEffect.Out:
                    animation.From = -90;
                    animation.To = 0;
                    break;
            }

            Storyboard.SetTarget(animation, Owner);
            // The path goes straight from the mask to its Transform, so it depends on OpacityMask
            // being the LinearGradientBrush set above.
            Storyboard.SetTargetProperty(animation, new PropertyPath("OpacityMask.Transform.Angle"));
            CustomStoryboard.Children.Clear();
            CustomStoryboard.Children.Add(animation);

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

            return data;
        }

        /// <summary>
        /// 用指定的信息设置数据
        /// </summary>
        /// <param name="saveInfo">需要反序列化的中间对象</param>
        protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
            // Effect changes only when the save info has one, and the base data is applied
            // afterwards.
            if (saveInfo.Effect != null)
            {
                Effect = saveInfo.Effect.Value;
            }

            base.SetSaveInfoData(saveInfo);
        }
    }
}
