using System;
using System.Windows.Threading;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// 幻灯片动画播放器。自动播放全部动画。
    /// </summary>
    public class SlideAnimationAutoPlayer : SlideAnimationPlayer
    {
        #region Fields

        private bool _toExit;

        private int _millisecondsToWait;
        #endregion

        #region Proprties
        /// <summary>
        /// Gets or sets the animation player's MillisecondsToExit.
        /// </summary>
        /// <value>
        /// The MillisecondsToExit.
        /// </value>
        /// <exception cref="System.ArgumentOutOfRangeException">MillisecondsToExit</exception>
        public int MillisecondsToExit
        {
            get { return this._millisecondsToWait; }
            set 
            {
                if (value<0)
                    throw new ArgumentOutOfRangeException("MillisecondsToExit");

                this._millisecondsToWait = value;
            }
        }
        #endregion

        #region Construction
        /// <summary>
        /// Initializes a new instance of the <see cref="SlideAnimationAutoPlayer"/> class.
        /// </summary>
        /// <param name="slide">The slide.</param>
        public SlideAnimationAutoPlayer(Slide slide)
            : base(slide)
        {
            this.IsPlayingUnselect = false;
        }
        #endregion
        #region Overrides

        /// <summary>
        /// Prepares playing and starts playing the first animation.
        /// </summary>
        public void AutoPlay()
        {
            this._toExit = false;

            this.PreparePlaying();
            this.PlayNext();
        }

        /// <summary>
        /// Tries to exit playing.
        /// </summary>
        public override void ExitPlaying()
        {
            this.InnerExitPlaying();
        }

        /// <summary>
        /// Called when one animation have finished.
        /// </summary>
        protected override bool OnAnimationCompleted(IAnimation animation)
        {
            if (base.OnAnimationCompleted(animation))
            {
                // 开启下一个
                if (this._toExit || this.PlayNext())
                    return false;

                // 结束播放
                this.InnerExitPlaying(this.MillisecondsToExit);
                return true;
            }

            if (!this._toExit)
                return true;

            // exit immediately.
            this.InnerExitPlaying();
            return true;
        }
        #endregion

        #region Methods
        private void InnerExitPlaying(int millisecondsToWait=0)
        {
            if (this._toExit)
                return;

            this._toExit = true;
            this.InternalExitPlaying(millisecondsToWait);
        }
        #endregion
    }
}
