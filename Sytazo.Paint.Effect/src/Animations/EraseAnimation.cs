/*
 * Wipes the owner in or out with a two-stop linear gradient opacity mask whose stop offsets are
 * animated by a storyboard. InitializeStoryboard orients the gradient, saves the owner's existing
 * mask once, installs the new mask and targets each stop's Offset. Completion or Stop clears the
 * mask animation and restores the saved brush, and Effect and Orientation are saved alongside the
 * base settings.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Windows.Storage;

namespace Sytazo.Paint.Effect.Animations
{
	/// <summary>
	/// 擦除动画
	/// </summary>
	public class EraseAnimation : DirectAnimation
	{
		internal EraseAnimation(){}

        public EraseAnimation(UIElement owner)
            : base(owner)
        {
		} 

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

        public AnimationOrientation Orientation
        {
            get { return _orientation; }
            set
            {
                if (_orientation != value)
                {
                    _orientation = value;
                    OnPropertyChanged("Orientation");
                }
            }
        }

        protected override void InitializeStoryboard()
        {
            // Both stops start at offset 0; the white part of the mask shows the element and the
            // transparent part hides it.
            GradientStop gradientStop1 = new GradientStop(Colors.White, 0);
            GradientStop gradientStop2 = new GradientStop(Colors.Transparent, 0);
            var linearGradientBrush = new LinearGradientBrush();
            ApplyOrientation(linearGradientBrush);
            linearGradientBrush.GradientStops.Add(gradientStop1);
            linearGradientBrush.GradientStops.Add(gradientStop2);

            if (!_maskSaved)
            {
                _oldMaskBrush = Owner.OpacityMask;
                _maskSaved = true;
            }
            Owner.OpacityMask = linearGradientBrush;

            // The trailing stop starts 200 ms late and finishes with the other one, so with the
            // default 1500 ms it runs for 1300 ms; a Duration under 200 ms gives it zero length
            // instead of a negative one.
            double begin = Duration.TotalMilliseconds - 200;
            if (begin < 0) begin = 0;
            var sequenceDoubleAnimation1 = new DoubleAnimation
            {
                From = 0,
                To = 1,
                BeginTime = TimeSpan.FromMilliseconds(200),
                Duration = TimeSpan.FromMilliseconds(begin)
            };
            // In: the transparent stop leads to 1.2 and the white stop follows to 1, so at the end
            // all of 0 to 1 lies at or before the white stop and the whole element is visible,
            // with a soft band between the stops while they move.
            var sequenceDoubleAnimation2 = new DoubleAnimation
            {
                From = 0,
                To = 1.2,
                BeginTime = TimeSpan.FromMilliseconds(0),
                Duration = Duration
            };

            // Out swaps the roles: the white stop runs to 1.2 over the full duration while the
            // transparent stop follows from 200 ms and ends at 1.
            if (Effect == AnimationEffect.Out)
            {
                sequenceDoubleAnimation1.To = 1.2;
                sequenceDoubleAnimation1.BeginTime = TimeSpan.FromMilliseconds(0);
                sequenceDoubleAnimation1.Duration = Duration;
                sequenceDoubleAnimation2.To = 1;
                sequenceDoubleAnimation2.BeginTime = TimeSpan.FromMilliseconds(200);
                sequenceDoubleAnimation2.Duration = TimeSpan.FromMilliseconds(begin);
            }

            Storyboard.SetTarget(sequenceDoubleAnimation1, Owner); 
            Storyboard.SetTargetProperty(sequenceDoubleAnimation1, 
                new PropertyPath("OpacityMask.GradientStops[0].Offset"));

            Storyboard.SetTarget(sequenceDoubleAnimation2, Owner); 
            Storyboard.SetTargetProperty(sequenceDoubleAnimation2, 
                new PropertyPath("OpacityMask.GradientStops[1].Offset"));

            CustomStoryboard.Children.Clear();
            CustomStoryboard.Children.Add(sequenceDoubleAnimation1);
            CustomStoryboard.Children.Add(sequenceDoubleAnimation2);
        }

		/// <summary>
		/// The points use the brush's default bounding-box units, so (0,0) is the element's
		/// top-left corner and (1,1) its bottom-right; LeftToRight and any unlisted value keep the
		/// horizontal (0,0) to (1,0) line.
		/// </summary>
		private void ApplyOrientation(LinearGradientBrush linearGradientBrush)
		{
			Point startPoint = new Point(0, 0);
			Point endPoint = new Point(1, 0);
			switch (Orientation)
			{
				case AnimationOrientation.TopToBottom:
                    endPoint = new Point(0, 1);
					break;
				case AnimationOrientation.RightToLeft:
                    startPoint = new Point(1, 0);
                    endPoint = new Point(0, 0);
					break;
				case AnimationOrientation.BottomToTop:
                    startPoint = new Point(0, 1);
                    endPoint = new Point(0, 0);
					break;
				case AnimationOrientation.LeftTopToRightBottom:
                    endPoint = new Point(1, 1);
					break;
				case AnimationOrientation.RightTopToLeftBottom:
                    startPoint = new Point(1, 0);
                    endPoint = new Point(0, 1);
					break;
				case AnimationOrientation.RightBottomToLeftTop:
                    startPoint = new Point(1, 1);
                    endPoint = new Point(0, 0);
					break;
				case AnimationOrientation.LeftBottomToRightTop:
                    startPoint = new Point(0, 1);
                    endPoint = new Point(1, 0);
					break;
				case AnimationOrientation.LeftToRight:
					break;
			}
            linearGradientBrush.StartPoint = startPoint;
            linearGradientBrush.EndPoint = endPoint;
		}

        protected override void OnCompleted()
        {
            // _maskSaved is cleared so that the next Begin captures the owner's mask afresh.
            Owner.BeginAnimation(UIElement.OpacityMaskProperty, null);
            Owner.OpacityMask = _oldMaskBrush;
            _maskSaved = false;
            base.OnCompleted();
        }

		public override void Stop()
		{
			Owner.BeginAnimation(UIElement.OpacityMaskProperty, null);
			Owner.OpacityMask = _oldMaskBrush;
			_maskSaved = false;
			base.Stop();
		}

		public override SaveInfo GetObjectData()
		{
			var info = base.GetObjectData();
			info.SetEnum("Effect", Effect);
            info.SetEnum("Orientation", Orientation);
			return info;
		}

		public override void SetObjectData(SaveInfo info)
		{
			base.SetObjectData(info);
			Effect = info.GetEnum("Effect", AnimationEffect.In);
            Orientation = info.GetEnum("Orientation", AnimationOrientation.LeftToRight);
		}


		private AnimationEffect _effect;
		private AnimationOrientation _orientation;
		private Brush _oldMaskBrush;
		private bool _maskSaved;
	}
}
