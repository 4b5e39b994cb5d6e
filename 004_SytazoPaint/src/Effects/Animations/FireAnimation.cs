/*
 * Plays a burning fire over the owner. On each render, FireGenerator produces the next frame as
 * one palette index per pixel, which is drawn as an Indexed8 bitmap stretched over the adorned
 * size. DistributeTime derives the tick interval and the put-out lead time from Duration, and it
 * reruns on every property change so both values follow Duration. Once the time left falls within
 * PutOutTime, _toPutOut is set and passed to the generator on every later frame. Begin creates the
 * generator, so it has to run before any rendering.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// Анимация полыхания огня.
    /// </summary>
    public class FireAnimation : AttachedAnimation
    {
        #region Constructors

        internal FireAnimation()
        {
            _pallette = FireGenerator.SetupFirePalette();
            DistributeTime();
            // This handler also receives the PutOutTime change that it causes. The PutOutTime
            // setter raises only on a real change, so the nested call computes the same value and
            // stops there.
            PropertyChanged += (sender, e) => DistributeTime();
        }

        public FireAnimation(FrameworkElement owner) : base(owner)
        {
            _pallette = FireGenerator.SetupFirePalette();
            DistributeTime();
            PropertyChanged += (sender, e) => DistributeTime();
        }

        #endregion

        #region Inner Fields

        /// <summary>
        /// Нужно ли гасить.
        /// </summary>
        private bool _toPutOut;

        /// <summary>
        /// Время гашения.
        /// </summary>
        private TimeSpan _putOutTime;

        /// <summary>
        /// Палитра.
        /// </summary>
        private readonly BitmapPalette _pallette;

        /// <summary>
        /// Генератор огня.
        /// </summary>
        private FireGenerator _fireGenerator;

        #endregion

        #region DependencyProperties
        /// <summary>
        /// Время до гашения.
        /// </summary>
        public TimeSpan PutOutTime
        {
            get { return _putOutTime; }
            private set
            {
                if (_putOutTime == value) return;

                _putOutTime = value;

                OnPropertyChanged("PutOutTime");
            }
        }
        #endregion
        #region Overrides

        protected override void OnTimerTick(object sender, EventArgs e)
        {
            // Example: with a Duration of 3000 ms the interval is 10 ms, so putting out starts
            // once elapsed time passes 3000 − 10·FireHeight ms. The flag is set once here and
            // cleared only in Stop.
            if (ElapsedTime > Duration - PutOutTime && !_toPutOut)
                _toPutOut = true;

            base.OnTimerTick(sender, e);
        }
        protected override void OnRendering(DrawingContext drawingContext, Size size)
        {
            _fireGenerator.UpdateFire(_toPutOut);

            // In Indexed8 each pixel is one byte, so the stride equals the generator's Width.
            var bitmapSource = BitmapSource.Create(_fireGenerator.Width, _fireGenerator.Height,
                                                   FireGenerator.Dpi, FireGenerator.Dpi,
                                                   PixelFormats.Indexed8, _pallette,
                                                   _fireGenerator.FireData, _fireGenerator.Width);

            drawingContext.DrawImage(bitmapSource, new Rect(0, 0, size.Width, size.Height));
        }

        public override void Begin()
        {
            // A new generator for each Begin means a restarted animation does not continue from
            // the previous run's fire state.
            _fireGenerator = new FireGenerator(FireGenerator.FireWidth, FireGenerator.FireHeight);
            base.Begin();
        }

        public override void Stop()
        {
            // The flag is reset so that the next Begin burns at full strength until the put-out
            // window comes round again.
            _toPutOut = false;
            base.Stop();
        }
        #endregion

        #region Private Methods

        private void DistributeTime()
        {
            // The interval gives about 300 ticks over Duration. PutOutTime is one tick for each
            // row of fire height.
            TimerInterval = TimeSpan.FromMilliseconds(Duration.TotalMilliseconds/300);
            PutOutTime = TimeSpan.FromMilliseconds(TimerInterval.TotalMilliseconds * FireGenerator.FireHeight);
        }
        #endregion
    }
}
