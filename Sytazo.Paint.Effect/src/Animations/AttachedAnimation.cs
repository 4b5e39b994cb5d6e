/*
 * Draws a frame-by-frame animation on an adorner over the owner instead of using a storyboard.
 * Begin clears any earlier adorner, adds a new one to the owner's adorner layer and starts a
 * dispatcher timer. Each tick repaints the adorner, which calls the subclass's OnRendering with
 * the element size, and advances ElapsedTime by one interval. Once ElapsedTime passes Duration,
 * Stop removes the adorner and Completed is raised.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;

namespace Sytazo.Paint.Effect.Animations
{
	/// <summary>
	/// 附加动画
	/// </summary>
	public abstract class AttachedAnimation : Animation
	{
		protected AttachedAnimation()
        {
            // 1000 / 25 gives a 40 ms tick, about 25 frames per second.
            _timer = new DispatcherTimer {Interval = TimeSpan.FromMilliseconds(1000/DefaultFrameRate)};
            _timer.Tick += OnTimerTick;
        }

		protected AttachedAnimation(FrameworkElement owner) : base(owner)
        {
            _timer = new DispatcherTimer {Interval = TimeSpan.FromMilliseconds(1000 / DefaultFrameRate)};
            _timer.Tick += OnTimerTick;
        }

		protected abstract void OnRendering(DrawingContext drawingContext, Size size);
		
		protected TimeSpan TimerInterval
		{
			get { return _timer.Interval; }
			set
			{
				if (value != _timer.Interval)
				{
					// A negative interval is replaced by the 40 ms default rather than rejected.
					if(value.TotalMilliseconds < 0)
					{
						value = TimeSpan.FromMilliseconds(1000 / DefaultFrameRate);
					}
					_timer.Interval = value;
					OnPropertyChanged("TimerInterval");
				}
			}
		}

		protected TimeSpan ElapsedTime { get; set; }
	    private readonly double DefaultFrameRate = 25d;

        private void Adorner_OnRendering(DrawingContext drawingContext)
        {
            OnRendering(drawingContext, _adorner.GetElementDesiredSize());
        }

        private void FreeResources()
        {
            ElapsedTime = TimeSpan.FromMilliseconds(0);
            if (_adorner != null)
            {
                _adornerLayer.Remove(_adorner);
                _adorner = null;
                _adornerLayer = null;
            }
        }

		protected virtual void OnTimerTick(object sender, EventArgs e)
		{
			_adorner.InvalidateVisual();
			// Time advances by the nominal interval, not by measured clock time, so a 1500 ms
			// Duration ends on the 38th tick (38 × 40 = 1520 > 1500).
			ElapsedTime += TimerInterval;
			if (ElapsedTime > Duration)
			{
				Stop();
				OnCompleted();
			}
		}

		public override void Begin()
		{
            FreeResources();
            _adorner = AnimationAdorner.Create((FrameworkElement)Owner);

            _adorner.OnRendering += Adorner_OnRendering;

            _adornerLayer = AdornerLayer.GetAdornerLayer(Owner);
			_adornerLayer.Add(_adorner);

			_timer.Start();
		}
		
		public override void Stop()
		{
			_timer.Stop();
            FreeResources();
		}

        private AnimationAdorner _adorner;
        private AdornerLayer _adornerLayer;
		private readonly DispatcherTimer _timer;
	}
}
