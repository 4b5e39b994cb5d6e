/*
 * Erases or writes on the owner element from bottom to top while a fire bitmap plays over it. A
 * two-stop gradient opacity mask runs from the bottom (offset 0) to the top (offset 1), and both
 * stops sit at the same offset, giving a hard edge. The element's previous mask is saved on Begin
 * and restored on Stop or on the next Begin. Once the put-out stretch starts, each tick lifts the
 * edge by 1/FireHeight, so it crosses the whole element in the FireHeight ticks that remain.
 * Effect is saved and restored with the rest of the state.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sytazo.Windows.Storage;

namespace Sytazo.Paint.Effect.Animations
{
	/// <summary>
	/// An element attached animation, use it to erase(or write-on) an element
	/// </summary>
	[SavableTypeExport("FireEraseAnimation")]
	public class FireEraseAnimation : AttachedAnimation
	{
		/// <summary>
		/// Equals 1/FireHeight, so FireHeight steps move the edge from offset 0 to 1.
		/// </summary>
		private double _eraseStep;
		private AnimationEffect _effect;
		private bool _toPutOut;
		private TimeSpan _putOutTime;
		private readonly BitmapPalette _pallette;
		/// <summary>
		/// The owner's own mask, kept so it can be put back.
		/// </summary>
		private Brush _oldOpacityMask;
		private LinearGradientBrush _newOpacityMask;
		private FireGenerator _fireGenerator;
		/// <summary>
		/// Both stops are fields so OnTimerTick can move them inside the mask already set on the
		/// owner.
		/// </summary>
		private GradientStop _visibleStop;
		private GradientStop _transparentStop;

		/// <summary>
		/// Effect of the animation
		/// </summary>
		public AnimationEffect Effect
		{
			get { return _effect; }
			set
			{
				if (_effect != value)
				{
					_effect = value;
					OnPropertyChanged("Effect");
				}
			}
		}

		internal FireEraseAnimation()
		{
			_pallette = FireGenerator.SetupFirePalette();
			PropertyChanged += (sender, e) =>
			                   	{
			                   		DistributeTime();
			                   	};
			DistributeTime();
			InitializeOpactiMask();
		}


		public FireEraseAnimation(FrameworkElement owner)
			: base(owner)
		{
			_pallette = FireGenerator.SetupFirePalette();

			PropertyChanged += (sender, e) =>
			                   	{
			                   		DistributeTime();
			                   	};
			DistributeTime();
			InitializeOpactiMask();
		}

		/// <summary>
		/// Occurs when the time interval elapsed.
		/// </summary>
		protected override void OnTimerTick(object sender, EventArgs e)
		{
			// At the start of the put-out stretch, both stops drop one step below 0 so the first
			// increment below brings them back to exactly 0.
			if (ElapsedTime > (Duration - _putOutTime) && !_toPutOut)
			{
				_toPutOut = true;
				_visibleStop.Offset = -_eraseStep;
				_transparentStop.Offset = -_eraseStep;
				// Raising the white stop just above the transparent one reverses their order. The
				// visible part is then above the edge, so rising offsets erase the element.
				// Without this nudge, rising offsets would reveal it.
				if (Effect == AnimationEffect.Out)
					_visibleStop.Offset += 0.0001;
			}
			if (_toPutOut)
			{
				// Example: with a FireHeight of 100 the edge rises 0.01 per tick and reaches the
				// top after 100 ticks.
				_visibleStop.Offset += _eraseStep;
				_transparentStop.Offset += _eraseStep;		
			}
			base.OnTimerTick(sender, e);
		}

		/// <summary>
		/// Override OnRendering. this is where the animation occured.
		/// </summary>
		protected override void OnRendering(DrawingContext drawingContext, Size size)
		{
			// The put-out flag is passed on once the erase has begun, so the fire dies down while
			// the edge moves.
			_fireGenerator.UpdateFire(_toPutOut);

			BitmapSource bitmap = BitmapSource.Create(_fireGenerator.Width,
			                                          _fireGenerator.Height,
			                                          FireGenerator.Dpi, FireGenerator.Dpi,
			                                          PixelFormats.Indexed8,
			                                          _pallette, _fireGenerator.FireData, _fireGenerator.Width);
			drawingContext.DrawImage(bitmap, new Rect {X = 0, Y = 0, Width = size.Width, Height = size.Height});
		}

		/// <summary>
		/// Begins the animation
		/// </summary>
		public override void Begin()
		{
			// A non-null generator means an earlier run happened. The owner's mask is reset first
			// so ApplyOpacityMask saves the real original rather than this animation's own mask.
			if (_fireGenerator != null)
			{
				_toPutOut = false;
				Owner.OpacityMask = _oldOpacityMask;
			}
			ApplyOpacityMask();

			_fireGenerator = new FireGenerator(FireGenerator.FireWidth, FireGenerator.FireHeight);
			base.Begin();
		}

		/// <summary>
		/// Stops the animation
		/// </summary>
		public override void Stop()
		{
			_toPutOut = false;
			Owner.OpacityMask = _oldOpacityMask;
			base.Stop();
		}

		/// <summary>
		/// Saves the animation state
		/// </summary>
		/// <returns>SaveInfo object</returns>
		public override SaveInfo GetObjectData()
		{
			// The base state is written first. Effect is added under the "Effect" key that
			// SetObjectData reads back.
			var info = base.GetObjectData();
			info.SetEnum("Effect", Effect);
			return info;
		}

		/// <summary>
		/// Restores the animation state
		/// </summary>
		public override void SetObjectData(SaveInfo info)
		{
			base.SetObjectData(info);
			Effect = info.GetEnum("Effect", AnimationEffect.In);
		}

		private void DistributeTime()
		{
			_eraseStep = 1.0/FireGenerator.FireHeight;
			// A tick is Duration/300 × 2.5, that is Duration/120. For example, 1200 ms gives 10 ms
			// ticks.
			TimerInterval = TimeSpan.FromMilliseconds(Duration.TotalMilliseconds/300.0*2.5);
			// The put-out stretch lasts FireHeight ticks, matching the number of _eraseStep
			// increments needed to cross the mask.
			_putOutTime = TimeSpan.FromMilliseconds(TimerInterval.TotalMilliseconds *  FireGenerator.FireHeight);
		}

		private void InitializeOpactiMask()
		{
			_visibleStop = new GradientStop(Colors.White, 0);
			_transparentStop = new GradientStop(Colors.Transparent, 0);

			// StartPoint (0,1) to EndPoint (0,0) puts offset 0 at the bottom edge and offset 1 at
			// the top.
			_newOpacityMask = new LinearGradientBrush {StartPoint = new Point(0, 1), EndPoint = new Point(0, 0)};
			_newOpacityMask.GradientStops.Add(_visibleStop);
			_newOpacityMask.GradientStops.Add(_transparentStop);


		}

		private void ApplyOpacityMask()
		{
			// With In, both stops at 0 make the whole element transparent until the write-on
			// starts. With Out, both stops at 1 keep it fully visible until the erase starts.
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
	}
}
