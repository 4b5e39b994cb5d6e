/*
 * Reveals or hides the owner element with two soft-edged wipes that rotate in from opposite
 * corners. InitializeStoryboard builds a DrawingBrush of two unit-square layers and installs it as
 * Owner.OpacityMask after saving the previous mask once. Each layer is painted with a linear
 * gradient that is white at its start edge and transparent from a tenth of the way on. Two
 * DoubleAnimation objects turn the gradients' RotateTransform angles together, and OnCompleted
 * clears the mask animation and restores the saved mask. Effect sets the direction of rotation and
 * is carried through save info.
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
    /// 双重擦除动画
    /// </summary>
    public class DoubleWipeAnimation : DirectAnimation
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

        internal DoubleWipeAnimation()
        {
        }

        /// <summary>
        /// 使用给定的拥有者初始化<see cref="DoubleWipeAnimation"/>类的一个新实例.
        /// </summary>
        /// <param name="owner">使用动画的元素.</param>
        public DoubleWipeAnimation(UIElement owner)
            : base(owner)
        {
        }

        /// <summary>
        /// 初始化本动画的故事板.
        /// </summary>
        protected override void InitializeStoryboard()
        {
            // First layer: the gradient runs left to right, and its rotation uses the default
            // centre (0,0), the top-left corner.
            var gradientStop1 = new GradientStop { Offset = 0, Color = Colors.White };
            var gradientStop2 = new GradientStop { Offset = 0.1, Color = Colors.Transparent };
            var lineGradientBrush = new LinearGradientBrush
            {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(1, 0),
                Transform = new RotateTransform(),
                GradientStops = new GradientStopCollection { gradientStop1, gradientStop2 }
            };

            // The second layer mirrors the first: it runs right to left from (1,1) and rotates
            // about (1,1), the bottom-right corner, so the two wipes start from opposite sides.
            var gradientStop3 = new GradientStop { Offset = 0, Color = Colors.White };
            var gradientStop4 = new GradientStop { Offset = 0.1, Color = Colors.Transparent };
            var lineGradientBrush1 = new LinearGradientBrush
            {
                StartPoint = new Point(1, 1),
                EndPoint = new Point(0, 1),
                Transform = new RotateTransform { CenterX = 1, CenterY = 1 },
                GradientStops = new GradientStopCollection { gradientStop3, gradientStop4 }
            };

            // Both layers are drawn, so the mask is opaque wherever either gradient is white. The
            // rectangles give the drawing 0-1 bounds, the space in which the gradient points and
            // rotation centres are given.
            var drawingBrush = new DrawingBrush
            {
                Drawing = new DrawingGroup
                {
                    Children = new DrawingCollection
                        {
                            new GeometryDrawing
                                {
                                    Brush = lineGradientBrush, Geometry = new RectangleGeometry(new Rect(0, 0, 1, 1))
                                },
                            new GeometryDrawing
                                {
                                    Brush = lineGradientBrush1, Geometry = new RectangleGeometry(new Rect(0, 0, 1, 1))
                                }
                        }
                }
            };
            // Saved once per run; _maskApplied stops a rebuild from recording this class's own
            // brush as the original.
            if (!_maskApplied)
            {
                _oldOpacityMask = Owner.OpacityMask;
                _maskApplied = true;
            }
            Owner.OpacityMask = drawingBrush;

            var animation = new DoubleAnimation
            {
                Duration = Duration,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio
            };
            var animation1 = new DoubleAnimation
            {
                Duration = Duration,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio
            };
            // Both angles move through the same 45 degrees: In goes from 0 to -45 and Out from -45
            // back to 0. Only In and Out are handled, and From and To stay unset for any other
            // value.
            switch (Effect)
            {
                case AnimationEffect.In:
                    animation.From = 0;
                    animation.To = -45;
                    animation1.From = 0;
                    animation1.To = -45;
                    break;
                case AnimationEffect.Out:
                    animation.From = -45;
                    animation.To = 0;
                    animation1.From = -45;
                    animation1.To = 0;
                    break;
            }

            // Children[0] and Children[1] follow the order of the DrawingCollection above, so
            // reordering the layers means changing these paths too.
            Storyboard.SetTarget(animation, Owner);
            Storyboard.SetTargetProperty(animation, new PropertyPath("OpacityMask.Drawing.Children[0].Brush.Transform.Angle"));
            Storyboard.SetTarget(animation1, Owner);
            Storyboard.SetTargetProperty(animation1, new PropertyPath("OpacityMask.Drawing.Children[1].Brush.Transform.Angle"));
            // Cleared first so that repeated builds do not accumulate animations.
            CustomStoryboard.Children.Clear();
            CustomStoryboard.Children.Add(animation);
            CustomStoryboard.Children.Add(animation1);

        }

        protected override void OnCompleted()
        {
            // Drops the animations on OpacityMask before restoring the saved brush, then resets
            // _maskApplied so the next run captures the mask again.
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
            // Effect changes only when the save info contains it, and the base data is applied
            // afterwards.
            if (saveInfo.Effect != null)
            {
                Effect = saveInfo.Effect.Value;
            }

            base.SetSaveInfoData(saveInfo);
        }
    }
}
