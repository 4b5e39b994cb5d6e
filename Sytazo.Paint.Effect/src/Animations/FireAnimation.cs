/*
 * Plays a burning-fire bitmap over the owner element. The timer interval is set to one
 * three-hundredth of Duration, and the last FireHeight ticks are kept for putting the fire out.
 * Each tick checks whether that final stretch has been reached. Each render advances the fire
 * generator, turns its byte buffer into a palette image and stretches it over the adorner area.
 * Begin must create the generator before any rendering.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sytazo.Paint.Effect.ParticleSystem;
using Sytazo.Windows.Storage;

namespace Sytazo.Paint.Effect.Animations
{
	/// <summary>
	/// An element attached fire animation
	/// </summary>
	[SavableTypeExport("FireAnimation")]
	public class FireAnimation : AttachedAnimation
	{
		/// <summary>
		/// Set once the put-out stretch begins. It stays set for the rest of the run, and only Stop
		/// clears it.
		/// </summary>
		private bool _toPutOut;
		private TimeSpan _putOutTime;
		/// <summary>
		/// Built once per instance and shared by every frame as the Indexed8 colour table.
		/// </summary>
		private readonly BitmapPalette _pallette;
		private FireGenerator _fireGenerator;

		/// <summary>
		/// Gets or sets a value that represents the put out animation of a fire including the duration.
		/// </summary>
		public TimeSpan PutOutTime
		{
			get { return _putOutTime; }
			private set
			{
				if (_putOutTime != value)
				{
					_putOutTime = value;
					OnPropertyChanged("PutOutTime");
				}
			}
		}

		internal FireAnimation()
		{
			_pallette = FireGenerator.SetupFirePalette();

			DistributeTime();
			// Any property change recomputes the timing, so a new Duration is picked up. The
			// equality check in the PutOutTime setter stops the nested recalculation from raising
			// the event again once the value is unchanged.
			PropertyChanged += (sender, e) =>
			                   	{
			                   		DistributeTime();
			                   	};
		}


		public FireAnimation(FrameworkElement owner)
			: base(owner)
		{
			_pallette = FireGenerator.SetupFirePalette();

			DistributeTime();
			PropertyChanged += (sender, e) =>
			                   	{
			                   		DistributeTime();
			                   	};
		}

		/// <summary>
		/// Occurs when the time interval elapsed.
		/// </summary>
		protected override void OnTimerTick(object sender, EventArgs e)
		{
			// Example: with Duration 3000 ms the interval is 10 ms, so put-out starts FireHeight ×
			// 10 ms before the end.
			if (ElapsedTime > (Duration - PutOutTime) && !_toPutOut)
				_toPutOut = true;
			base.OnTimerTick(sender, e);
		}

		/// <summary>
		/// Override OnRendering. Where the animation occured.
		/// </summary>
		protected override void OnRendering(DrawingContext drawingContext, Size size)
		{
			_fireGenerator.UpdateFire(_toPutOut);
			// The stride equals Width because Indexed8 uses one byte per pixel.
			BitmapSource bitmap = BitmapSource.Create(_fireGenerator.Width,
			                                          _fireGenerator.Height,
			                                          FireGenerator.Dpi, FireGenerator.Dpi,
			                                          PixelFormats.Indexed8,
			                                          _pallette, _fireGenerator.FireData, _fireGenerator.Width);
			drawingContext.DrawImage(bitmap, new Rect {X = 0, Y = 0, Width = size.Width, Height = size.Height});
		}

		public override void Begin()
		{
			// A fresh generator is made for each run, so a restart begins with an unburnt buffer.
			_fireGenerator = new FireGenerator(FireGenerator.FireWidth, FireGenerator.FireHeight);
			base.Begin();
		}

		public override void Stop()
		{
			// Cleared so the next Begin starts with a burning fire instead of a dying one.
			_toPutOut = false;
			base.Stop();
		}

		private void DistributeTime()
		{
			// Spreading Duration over 300 ticks makes the tick rate follow Duration.
			TimerInterval = TimeSpan.FromMilliseconds(Duration.TotalMilliseconds / 300.0);
			PutOutTime = TimeSpan.FromMilliseconds(TimerInterval.TotalMilliseconds * FireGenerator.FireHeight);
		}
	}
}
