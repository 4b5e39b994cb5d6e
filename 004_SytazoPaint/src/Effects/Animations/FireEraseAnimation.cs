/*
 * Hides or reveals the owner behind a fire. It replaces the owner's OpacityMask with a two-stop
 * gradient that runs from the bottom (StartPoint 0,1) to the top. During the final _putOutTime,
 * both stops climb by _eraseStep per tick while the fire is put out, so the mask edge sweeps
 * upward. Effect sets where the edge starts: at the bottom for In and at the top for Out. Begin
 * saves the owner's current mask, installs the gradient and pre-warms a new generator. Stop puts
 * the saved mask back. Rendering draws the generator's Indexed8 frames over the adorned size.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// Анимация стирания огнем.
    /// </summary>
    public class FireEraseAnimation : AttachedAnimation
    {
        #region Constructors

        internal FireEraseAnimation()
        {
            _pallette = FireGenerator.SetupFirePalette();
            PropertyChanged += (sender, e) => DistributeTime();

            DistributeTime();
            InitializeOpactiMask();
        }

        public FireEraseAnimation(FrameworkElement owner) : base(owner)
        {
            _pallette = FireGenerator.SetupFirePalette();
            PropertyChanged += (sender, e) => DistributeTime();
            DistributeTime();
            InitializeOpactiMask();
        }

        #endregion

        #region Public fields

        /// <summary>
        /// The fraction of the owner's height that the mask edge moves on each tick during put-out.
        /// It equals 1/FireHeight.
        /// </summary>
        private double _eraseStep;

        /// <summary>
        /// Эффект анимации.
        /// </summary>
        private AnimationEffect _effect;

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

        /// <summary>
        /// Для сохранения старой маски непрозрачности.
        /// </summary>
        private Brush _oldOpacityMask;

        /// <summary>
        /// Стирающая маска непрозрачности.
        /// </summary>
        private LinearGradientBrush _newOpacityMask;

        /// <summary>
        /// Видимость.
        /// </summary>
        private GradientStop _visibleStop;

        /// <summary>
        /// Прозрачность.
        /// </summary>
        private GradientStop _transparentStop;

        #endregion

        #region Properties

        /// <summary>
        /// Эффект анимации.
        /// </summary>
        public AnimationEffect Effect
        {
            get { return _effect; }
            set
            {
                if (_effect == value) return;

                _effect = value;
                OnPropertyChanged("Effect");
            }
        }

        #endregion

        #region Overrides

        protected override void OnTimerTick(object sender, EventArgs e)
        {
            // On the first put-out tick, both stops are reset to -step and then immediately raised
            // by step in the same tick, which leaves the edge at 0. Each later tick adds another
            // 1/FireHeight, so the edge reaches 1 after FireHeight ticks, which is exactly
            // _putOutTime.
            if (ElapsedTime > Duration - _putOutTime && !_toPutOut)
            {
                _toPutOut = true;
                _visibleStop.Offset = -_eraseStep;
                _transparentStop.Offset = -_eraseStep;

                // For Out, the visible stop is nudged just above the transparent one. That way the
                // transparent colour lies below the edge and the owner disappears from the bottom
                // upward.
                if (Effect == AnimationEffect.Out)
                    _visibleStop.Offset += 0.0001;
            }

            if (_toPutOut)
            {
                _visibleStop.Offset += _eraseStep;
                _transparentStop.Offset += _eraseStep;
            }

            base.OnTimerTick(sender, e);
        }

        protected override void OnRendering(DrawingContext drawingContext, Size size)
        {
            // The generator only exists after Begin, so rendering depends on Begin having run
            // first.
            _fireGenerator.UpdateFire(_toPutOut);

            var bitmapSource = BitmapSource.Create(_fireGenerator.Width, _fireGenerator.Height,
                                                   FireGenerator.Dpi, FireGenerator.Dpi,
                                                   PixelFormats.Indexed8, _pallette,
                                                   _fireGenerator.FireData, _fireGenerator.Width);

            drawingContext.DrawImage(bitmapSource, new Rect(0, 0, size.Width, size.Height));
        }

        public override void Begin()
        {
            // A non-null generator means an earlier run installed the gradient. The owner's saved
            // mask is restored first, so that ApplyOpacityMask below does not save the gradient
            // itself as the "old" mask.
            if (_fireGenerator != null)
            {
                _toPutOut = false;
                Owner.OpacityMask = _oldOpacityMask;
            }

            ApplyOpacityMask();
            
            _fireGenerator = new FireGenerator(FireGenerator.FireWidth, FireGenerator.FireHeight);
            
            // The fire is run through FireHeight updates before the first frame, so it is already
            // fully built when drawing starts.
            for (var i = 0; i < FireGenerator.FireHeight; i++)
                _fireGenerator.UpdateFire(false);
            
            base.Begin();
        }

        public override void Stop()
        {
            _toPutOut = false;
            // The owner gets back whatever mask ApplyOpacityMask saved, and the gradient is
            // removed.
            Owner.OpacityMask = _oldOpacityMask;

            base.Stop();
        }

        #endregion

        #region Private Methods

        private void DistributeTime()
        {
            // Both stop offsets move by this step, so FireHeight steps cover the full 0..1 height
            // of the gradient.
            _eraseStep = (double) 1/FireGenerator.FireHeight;

            // Duration/300*2.5 equals Duration/120, which is about 120 ticks. For example, a
            // Duration of 3000 ms gives a 25 ms interval and a _putOutTime of 25·FireHeight ms.
            TimerInterval = TimeSpan.FromMilliseconds(Duration.TotalMilliseconds/300*2.5);
            _putOutTime = TimeSpan.FromMilliseconds(TimerInterval.TotalMilliseconds*FireGenerator.FireHeight);
        }

        /// <summary>
        /// Инициализирует маску непрозрачности.
        /// </summary>
        private void InitializeOpactiMask()
        {
            // The two stops are kept in fields so that the tick handler can move them in place.
            // Changing their Offset updates the mask that is already on the owner.
            _visibleStop = new GradientStop(Colors.White, 0);
            _transparentStop = new GradientStop(Colors.Transparent, 0);

            // Offset 0 is the bottom edge of the owner and offset 1 is the top, so rising offsets
            // sweep upward.
            _newOpacityMask = new LinearGradientBrush
                                  {
                                      StartPoint = new Point(0, 1),
                                      EndPoint = new Point(0, 0)
                                  };

            _newOpacityMask.GradientStops.Add(_visibleStop);
            _newOpacityMask.GradientStops.Add(_transparentStop);
        }

        /// <summary>
        /// Применяет маску непрозрачности.
        /// </summary>
        private void ApplyOpacityMask()
        {
            // In starts the edge at the bottom and Out at the top. The edge stays there until
            // put-out begins in OnTimerTick.
            if (Effect == AnimationEffect.In)
            {
                _visibleStop.Offset = 0;
                _transparentStop.Offset = 0;
            }
            else
            {
                _visibleStop.Offset = 1;
                _transparentStop.Offset = 1;
            }

            _oldOpacityMask = Owner.OpacityMask;
            Owner.OpacityMask = _newOpacityMask;
        }

        #endregion
    }
}
