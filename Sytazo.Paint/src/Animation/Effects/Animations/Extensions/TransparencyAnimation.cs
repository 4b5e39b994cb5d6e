/*
 * Animates the owner's opacity from its live value to EndOpacity (0.5 by default). It also lets
 * callers jump to, or back from, that end state without playing. GoToPlayedState saves the current
 * opacity before applying EndOpacity; BackToPreparingState restores and clears that saved value,
 * so it acts only after a played call.
 */
using System.Windows;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions
{
    /// <summary>
    /// 实现交互动效中的透明度动效
    /// </summary>
    public class TransparencyAnimation : FadeAnimation, IAnimationState
    {
        private double? _beforeOpacity;

        #region Constructor
        internal TransparencyAnimation() : base()
        {
            Initialize();
        }


        public TransparencyAnimation(Framework.Element owner) : base(owner)
        {
            Initialize();
        }
        #endregion

        protected override void InitializeStoryboard()
        {
            // Reading the owner's opacity when the storyboard is built overrides the 1.0 from
            // Initialize, so the fade starts from the value currently shown.
            StartOpacity = Owner.Opacity; //赋值一个当前opacity

            base.InitializeStoryboard();
        }

        #region IAnimationState
        private void Initialize()
        {
            StartOpacity = 1.0;
            EndOpacity = 0.5;
            DecelerationRatio = 1;
        }


        public void BackToPreparingState()
        {
            if (_beforeOpacity != null)
            {
                Owner.Opacity = (double)_beforeOpacity;
                _beforeOpacity = null;
            }
        }

        public void GoToPlayedState()
        {
            //记录当前透明度
            _beforeOpacity = Owner.Opacity;

            Owner.Opacity = EndOpacity;
        }
        #endregion
    }
}
