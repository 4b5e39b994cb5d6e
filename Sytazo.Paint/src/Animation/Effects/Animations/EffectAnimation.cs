/*
 * Base for shader-driven transitions. A subclass assigns TransitionEffect, normally from its
 * constructors. InitializeStoryboard then puts that shader on EffectElement in place of its
 * current Effect and adds one DoubleAnimation of Effect.Progress running from StartProgress to
 * EndProgress. OnCompleted puts the previous effect back, and the progress bounds travel through
 * the save-info methods.
 */
using Microsoft.Xaml.Behaviors.Media;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations
{
    // ReSharper disable once InconsistentNaming
    public abstract class EffectAnimation : DirectAnimation
    {
        private TransitionEffect _effect;
        private Effect _oldEffect;
        private UIElement _customElement;
        private double _startValue;
        private double _endValue;

        private readonly double _defaultStartValue = 0;
        private readonly double _defaultEndValue = 1;

        /// <summary>
        /// Values outside 0–1 fall back to 0 rather than being clamped; for example, 1.5 becomes 0.
        /// </summary>
        protected double StartProgress
        {
            get => _startValue;
            set
            {
                if (value < 0 || value > 1)
                {
                    value = _defaultStartValue;
                }

                _startValue = value;
                OnPropertyChanged(nameof(StartProgress));
            }
        }

        /// <summary>
        /// Only negative values fall back to 1; values above 1 are kept as given.
        /// </summary>
        protected double EndProgress
        {
            get => _endValue;
            set
            {
                if (value < 0)
                {
                    value = _defaultEndValue;
                }

                _endValue = value;
                OnPropertyChanged(nameof(EndProgress));
            }
        }

        protected TransitionEffect TransitionEffect
        {
            get => _effect;
            set => _effect = value;
        }

        /// <summary>
        /// Falls back to Owner whenever no separate element has been assigned.
        /// </summary>
        protected UIElement EffectElement
        {
            get => _customElement ?? Owner;
            set => _customElement = value;
        }

        /// <summary>
        /// Each read builds a new ImageBrush from the packaged transparent image, so callers do not
        /// share one instance.
        /// </summary>
        protected ImageBrush TransparentBrush
        {
            get { return new ImageBrush(new BitmapImage(Global.MakePackUri(@"Effects/Animations/Resources/Transparent.png"))); }
        }

        protected EffectAnimation()
        {
            Initilize();
        }

        protected EffectAnimation(UIElement owner) : base(owner)
        {
            Initilize();
        }

        protected override void InitializeStoryboard()
        {
            // Subclasses must assign TransitionEffect before the storyboard is built, or this
            // throws.
            if (TransitionEffect == null)
            {
                throw new InvalidOperationException("TransitionEffect is null");
            }

            // The element's current effect is captured on every call, just before the shader
            // replaces it.
            _oldEffect = EffectElement.Effect;
            EffectElement.Effect = TransitionEffect;

            var animation = new DoubleAnimation()
            {
                Duration = Duration,
                From = StartProgress,
                To = EndProgress,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio
            };

            Storyboard.SetTarget(animation, EffectElement);
            // The path resolves against the effect now on EffectElement, which is the
            // TransitionEffect assigned two lines up.
            Storyboard.SetTargetProperty(animation, new PropertyPath("Effect.Progress"));
            CustomStoryboard.Children.Clear();
            CustomStoryboard.Children.Add(animation);
        }

        protected override void OnCompleted()
        {
            // Clears any animation on the Effect property, then restores the effect captured in
            // InitializeStoryboard.
            EffectElement.BeginAnimation(UIElement.EffectProperty, null);
            EffectElement.Effect = _oldEffect;
            base.OnCompleted();
        }

        protected override AnimationSaveInfo GetSaveInfoData()
        {
            var info = base.GetSaveInfoData();
            info.Start = StartProgress;
            info.End = EndProgress;
            return info;
        }

        protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
            if (saveInfo.Start.HasValue)
            {
                StartProgress = saveInfo.Start.Value;
            }

            if (saveInfo.End.HasValue)
            {
                EndProgress = saveInfo.End.Value;
            }

            base.SetSaveInfoData(saveInfo);
        }

        /// <summary>
        /// Goes through the property setters, so both defaults raise change notifications.
        /// </summary>
        private void Initilize()
        {
            StartProgress = _defaultStartValue;
            EndProgress = _defaultEndValue;
        }
    }
}
