/*
 * Plays frame-based animations by placing an AnimationAdorner over Owner and redrawing it on a
 * DispatcherTimer. Each tick invalidates the adorner, whose render calls the subclass's
 * OnRendering with the adorner size, and then advances ElapsedTime by one interval. Once
 * ElapsedTime passes Duration, Stop removes the adorner and raises Completed. Begin removes any
 * previous adorner first, so a restart begins from zero.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;

namespace Sytazo.Paint.Animation.Effects.Animations
{
    public abstract class AttachedAnimation : Animation
    {
        private AnimationAdorner _adorner;
        private AdornerLayer _layer;

        private readonly DispatcherTimer _timer;
        private const double DefaultTimerInterval = 25;

        /// <summary>
        /// Set by Begin and cleared in OnCompleted. Stop returns early while it is false, so
        /// Completed is raised once per run, and not at all if Stop is called before Begin.
        /// </summary>
        private bool _startSign;
        /// <summary>
        /// Sum of timer intervals, not measured wall-clock time, so delayed ticks stretch the real
        /// playing time.
        /// </summary>
        private TimeSpan _elapseTime;

        /// <summary>
        /// Negative values become 40 ms, while zero is accepted. ElapsedTime grows by this value on
        /// each tick.
        /// </summary>
        protected TimeSpan TimerInterval
        {
            get { return _timer.Interval; }
            set
            {
                if (value == _timer.Interval)
                    return;
                if (value.TotalMilliseconds < 0)
                    value = TimeSpan.FromMilliseconds(40);
                _timer.Interval = value;
                OnPropertyChanged(nameof(TimerInterval));
            }
        }

        protected TimeSpan ElapsedTime
        {
            get { return _elapseTime; }
            set { _elapseTime = value; }
        }

        protected abstract void OnRendering(DrawingContext drawingContext, Size size);

        protected AttachedAnimation()
        {
            // Starts at 40 ms; TimerInterval can change it.
            _timer = new DispatcherTimer
                         {
                             Interval = TimeSpan.FromMilliseconds(40)
                         };

            _timer.Tick += OnTimerTick;
        }

        protected AttachedAnimation(FrameworkElement owner) : base(owner)
        {
            _timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(40)
            };

            _timer.Tick += OnTimerTick;
        }

        private void Adorner_OnRendering(DrawingContext drawingContext)
        {
            // Passes the adorner's size from its construction, not the owner's current size.
            OnRendering(drawingContext, _adorner.GetElementDesiredSize());
        }

        /// <summary>
        /// Resets the elapsed time and detaches the adorner from its layer. When no adorner exists,
        /// only the time is reset.
        /// </summary>
        private void FreeResources()
        {
            ElapsedTime = TimeSpan.FromMilliseconds(0);

            if (_adorner != null)
            {
                _layer.Remove(_adorner);
                _adorner = null;
                _layer = null;
            }
        }

        /// <summary>
        /// Redraws first, then advances time. For example, with Duration 500 ms and a 40 ms
        /// interval, ticks 1 to 12 reach 480 ms, and tick 13 reaches 520 ms, which is past 500, so
        /// Stop runs.
        /// </summary>
        protected virtual void OnTimerTick(object sender, EventArgs e)
        {
            _adorner.InvalidateVisual();
            ElapsedTime += TimerInterval;
            if (ElapsedTime > Duration)
            {
                Stop();
            }
        }

        public override void Begin()
        {
            this.Begin(true);
        }

        /// <summary>
        /// FreeResources runs first, so calling Begin during a run drops the old adorner and resets
        /// the time without raising Completed for the interrupted run.
        /// </summary>
        private void Begin(bool isNeedAudio)
        {
            FreeResources();
            // Owner must be a FrameworkElement that has an adorner layer above it; otherwise the
            // cast or the Add call throws.
            _adorner = AnimationAdorner.Create((FrameworkElement)Owner);
            _adorner.OnRendering += Adorner_OnRendering;
            _layer = AdornerLayer.GetAdornerLayer(Owner);
            _layer.Add(_adorner);

            _timer.Start();

            // Set after the timer has started, which lets the next Stop complete the run.
            _startSign = true;
            if (isNeedAudio)
            {
                PlayAudio();
            }
        }

        /// <summary>
        /// Does nothing unless a run is in progress. Otherwise it halts ticks, removes the adorner
        /// and raises Completed.
        /// </summary>
        public override void Stop()
        {
            if (!_startSign) return;

            _timer.Stop();
            FreeResources();
            OnCompleted();
        }

        public override void BeginWithoutAudio()
        {
            this.Begin(false);
        }

        protected override void OnCompleted()
        {
            // The flag is cleared before handlers run, so a Stop called from a Completed handler
            // returns at the check instead of raising Completed again.
            _startSign = false;
            base.OnCompleted();
        }
    }
}
