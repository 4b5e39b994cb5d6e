/*
 * Animates the owner's Opacity from StartOpacity to EndOpacity over Duration through the inherited
 * storyboard. Both ends are kept within 0 to 1, and a rising fade uses a cubic ease-in while a
 * falling fade is linear. On completion or Stop the opacity animation is removed, so the element
 * shows its own Opacity value again.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using Sytazo.Windows.Storage;

namespace Sytazo.Paint.Effect.Animations
{
    /// <summary>
    /// 透明度动画
    /// </summary>
    [SavableTypeExport("FadeAnimation")]
    public class FadeAnimation : DirectAnimation
    {
        internal FadeAnimation(){}

        public FadeAnimation(UIElement owner)
            : base(owner)
        {
        }

        public double StartOpacity
        {
            get { return _startOpcaity; }
            set
            {
                // Changes of 0.001 or less are ignored and raise no event; values outside 0 to 1
                // are clamped, so setting 1.5 stores 1 and setting -0.2 stores 0.
                if (Math.Abs(_startOpcaity - value) > 0.001)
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

        public double EndOpacity
        {
            get { return _endOpcaity; }
            set
            {
                if (Math.Abs(_endOpcaity - value) > 0.001)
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

        protected override void InitializeStoryboard()
        {
            var opacityAnimation = new DoubleAnimation
            {
                From = StartOpacity,
                To = EndOpacity,
                Duration = Duration
            };
            // With Power 3 and EaseIn, a 0 to 1 fade reaches only 0.125 at the halfway point
            // (0.5³) and speeds up toward the end.
            if(StartOpacity < EndOpacity)
            {
                opacityAnimation.EasingFunction = new PowerEase
                {
                    Power = 3,
                    EasingMode = EasingMode.EaseIn
                };
            }
            Storyboard.SetTarget(opacityAnimation, Owner);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath("Opacity"));
            CustomStoryboard.Children.Clear();
            CustomStoryboard.Children.Add(opacityAnimation);
        }

        protected override void OnCompleted()
        {
            // Passing null drops every animation on Opacity, so the end value is no longer held
            // once the storyboard finishes.
            Owner.BeginAnimation(UIElement.OpacityProperty, null);
            base.OnCompleted();
        }

        public override void Stop()
        {
            Owner.BeginAnimation(UIElement.OpacityProperty, null);
            base.Stop();
        }

        public override SaveInfo GetObjectData()
        {
            var info = base.GetObjectData();
            info.SetDouble("StartOpacity", StartOpacity);
            info.SetDouble("EndOpacity", EndOpacity);
            return info;
        }

        public override void SetObjectData(SaveInfo info)
        {
            base.SetObjectData(info);
            // Loaded values pass through float and so keep only single precision; missing keys
            // give a 0 to 1 fade.
            StartOpacity = (float)info.GetDouble("StartOpacity", 0);
            EndOpacity = (float)info.GetDouble("EndOpacity", 1);
        }

        private double _startOpcaity;
        /// <summary>
        /// Starts at 1 so that a new instance fades in from 0 to 1 by default.
        /// </summary>
        private double _endOpcaity = 1;
    }
}
