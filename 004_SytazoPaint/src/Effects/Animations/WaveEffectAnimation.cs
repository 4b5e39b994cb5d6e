/*
 * Drives a WaveTransitionEffect through the base EffectAnimation and exposes its magnitude, phase
 * and frequency as properties. Both constructors create the effect from the current property
 * values. Later property changes only update the backing fields, so InitializeStoryboard copies
 * them onto the effect before the base class builds the storyboard.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Expression.Interactivity.Media;
using Microsoft.Expression.Media.Effects;
using ColorConvertedBitmap = System.Windows.Media.Imaging.ColorConvertedBitmap;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// 显示波浪效果动画
    /// </summary>
    public class WaveEffectAnimation : EffectAnimation
    {
        /// <summary>
        /// 波浪效果的振幅
        /// </summary>
        public double Magnitude
        {
            get { return _magnitude; }
            set
            {
                // Only the backing field and the notification change here; the effect receives the
                // value in ApplyParameters.
                _magnitude = value;
                OnPropertyChanged("Magnitude");
            }
        }

        /// <summary>
        /// 波浪效果的相位
        /// </summary>
        public double Phase
        {
            get { return _phase; }
            set
            {
                _phase = value;
                OnPropertyChanged("Phase");
            }
        }

        /// <summary>
        /// 波浪效果的频率
        /// </summary>
        public double Frequency
        {
            get { return _frequency; }
            set
            {
                _frequency = value;
                OnPropertyChanged("Frequency");
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so Initialize sees these defaults:
        /// 0.1, 14 and 20.
        /// </summary>
        private double _magnitude = 0.1;

        private double _phase = 14;

        private double _frequency = 20;

        internal WaveEffectAnimation()
        {
            Initialize();
        }

        /// <summary>
        /// 初始化 <see cref="WaveEffectAnimation"/> 类的新实例.
        /// </summary>
        /// <param name="owner">使用的动画的元素.</param>
        public WaveEffectAnimation(UIElement owner) : base(owner)
        {
            Initialize();
        }

        /// <summary>
        /// 初始化本动画的故事板.
        /// </summary>
        protected override void InitializeStoryboard()
        {
            // Must come before base.InitializeStoryboard so that the storyboard is built with the
            // current values.
            ApplyParameters();
            base.InitializeStoryboard();
        }

        private void Initialize()
        {
            // Input is the base class's TransparentBrush.
            TransitionEffect = new WaveTransitionEffect
            {
                Input = TransparentBrush,
                Magnitude = Magnitude,
                Phase = Phase,
                Frequency = Frequency
            };
        }

        private void ApplyParameters()
        {
            // If TransitionEffect has been replaced with another effect type, no parameters are
            // applied.
            var effect = TransitionEffect as WaveTransitionEffect;
            if (effect == null)
            {
                return;
            }

            effect.Magnitude = Magnitude;
            effect.Phase = Phase;
            effect.Frequency = Frequency;
        }
    }
}
