/*
 * Reveals or hides the owner through a tiled checkerboard opacity mask built from three white
 * rectangles in a 2×2 cell, animated by the storyboard that DirectAnimation starts.
 * InitializeStoryboard picks start and end rectangles from Direction and Effect, saves the owner's
 * existing mask once, installs the tiled mask and points one RectAnimation at each rectangle.
 * Completion or Stop clears the mask animation and puts the saved mask back.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Windows.Storage;

namespace Sytazo.Paint.Effect.Animations
{
	/// <summary>
	/// 棋盘格动画
	/// </summary>
	public class CheckerboardAnimation : DirectAnimation
	{
		internal CheckerboardAnimation(){}

        public CheckerboardAnimation(UIElement owner)
            : base(owner)
		{
		}

        public AnimationDirection Direction
        {
            get { return _direction; }
            set
            {
                if (_direction != value)
                {
                    _direction = value;
                    OnPropertyChanged("Direction");
                }
            }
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

        protected override void InitializeStoryboard()
        {
            // Horizontal In: the top-row rectangle grows from zero width to the full 2-unit cell,
            // and the two bottom cells each grow from zero to one unit wide; rect4 to rect6 are
            // the end rectangles.
            Rect rect1 = new Rect(0, 0, 0, 1);
            Rect rect2 = new Rect(0, 1, 0, 1);
            Rect rect3 = new Rect(1, 1, 0, 1);
            Rect rect4 = new Rect(0, 0, 2, 1);
            Rect rect5 = new Rect(0, 1, 1, 1);
            Rect rect6 = new Rect(1, 1, 1, 1);
            // Out swaps start and end, so the same rectangles shrink to zero width instead.
            if (Effect == AnimationEffect.Out)
            {
                rect1 = new Rect(0, 0, 2, 1);
                rect2 = new Rect(0, 1, 1, 1);
                rect3 = new Rect(1, 1, 1, 1);
                rect4 = new Rect(0, 0, 0, 1);
                rect5 = new Rect(0, 1, 0, 1);
                rect6 = new Rect(1, 1, 0, 1);
            }

            // Vertical replaces every rectangle, including any Out choice above, with the layout
            // turned on its side: the left column grows to full height and the right column's two
            // cells each grow downward.
            if (Direction == AnimationDirection.Vertical)
            {
                rect1 = new Rect(0, 0, 1, 0);
                rect2 = new Rect(1, 0, 1, 0);
                rect3 = new Rect(1, 1, 1, 0);
                rect4 = new Rect(0, 0, 1, 2);
                rect5 = new Rect(1, 0, 1, 1);
                rect6 = new Rect(1, 1, 1, 1);
                if (Effect == AnimationEffect.Out)
                {
                    rect1 = new Rect(0, 0, 1, 2);
                    rect2 = new Rect(1, 0, 1, 1);
                    rect3 = new Rect(1, 1, 1, 1);
                    rect4 = new Rect(0, 0, 1, 0);
                    rect5 = new Rect(1, 0, 1, 0);
                    rect6 = new Rect(1, 1, 1, 0);
                }
            }

			var geometryGroup = new GeometryGroup();
			geometryGroup.Children.Add(new RectangleGeometry(rect1));
			geometryGroup.Children.Add(new RectangleGeometry(rect2));
			geometryGroup.Children.Add(new RectangleGeometry(rect3));

			// The original mask is captured only on the first Begin after a restore, so calling
			// Begin again while the effect runs does not save the effect's own mask as the one to
			// restore.
			if (!_maskSaved)
			{
				_oldMaskBrush = Owner.OpacityMask;
				_maskSaved = true;
			}

			// The Viewbox matches the 2×2 cell, and a 0.2 viewport relative to the element repeats
			// that cell five times across and five times down; white areas of the mask show the
			// element and the rest is hidden.
			Owner.OpacityMask = new DrawingBrush
			{
				TileMode = TileMode.Tile,
				Viewbox = new Rect(0, 0, 2, 2),
				ViewboxUnits = BrushMappingMode.Absolute,
                Viewport = new Rect(0, 0, 0.2, 0.2),
				ViewportUnits = BrushMappingMode.RelativeToBoundingBox,
				Drawing = new GeometryDrawing(Brushes.White, null, geometryGroup)
			};

			var second = Duration.TotalSeconds;
            // No From is set, so each animation starts from the rectangle currently in the
            // geometry; with the default 1500 ms the long rectangle takes 1.5 s and each single
            // cell takes 0.75 s.
            var rectAnimation1 = new RectAnimation
            {
                To = rect4,
                Duration = TimeSpan.FromSeconds(second),
                BeginTime = TimeSpan.FromSeconds(0)
            };

            var rectAnimation2 = new RectAnimation
            {
                To = rect5,
                Duration = TimeSpan.FromSeconds(second / 2),
                BeginTime = TimeSpan.FromSeconds(second / 2)
            };

            var rectAnimation3 = new RectAnimation
            {
                To = rect6,
                Duration = TimeSpan.FromSeconds(second / 2),
                BeginTime = TimeSpan.FromSeconds(0)
            };

            // In animates the third rectangle in the first half and the second rectangle in the
            // second half; Out reverses that order.
            if (Effect == AnimationEffect.Out)
            {
                rectAnimation2.BeginTime = TimeSpan.FromSeconds(0);
                rectAnimation3.BeginTime = TimeSpan.FromSeconds(second / 2);
            }

			Storyboard.SetTarget(rectAnimation1, Owner);
			Storyboard.SetTarget(rectAnimation2, Owner);
			Storyboard.SetTarget(rectAnimation3, Owner);

            // These paths index into the GeometryGroup built above, so the order in which its
            // children were added must match Children[0] to Children[2].
            Storyboard.SetTargetProperty(
                rectAnimation1, new PropertyPath("OpacityMask.Drawing.Geometry.Children[0].Rect"));
            Storyboard.SetTargetProperty(
                rectAnimation2, new PropertyPath("OpacityMask.Drawing.Geometry.Children[1].Rect"));
            Storyboard.SetTargetProperty(
                rectAnimation3, new PropertyPath("OpacityMask.Drawing.Geometry.Children[2].Rect"));

			CustomStoryboard.Children.Clear();
			CustomStoryboard.Children.Add(rectAnimation1);
			CustomStoryboard.Children.Add(rectAnimation2);
			CustomStoryboard.Children.Add(rectAnimation3);
		}

        protected override void OnCompleted()
        {
            // Clearing any animation on OpacityMask before assigning the saved brush makes the
            // restored brush the value that is shown.
            Owner.BeginAnimation(UIElement.OpacityMaskProperty, null);
            Owner.OpacityMask = _oldMaskBrush;
            _maskSaved = false;
            base.OnCompleted();
        }

		public override void Stop()
		{
			base.Stop();
			Owner.BeginAnimation(UIElement.OpacityMaskProperty, null);
			Owner.OpacityMask = _oldMaskBrush;
			_maskSaved = false;
		}		

		public override SaveInfo GetObjectData()
		{
			var info = base.GetObjectData();
			info.SetEnum("Direction", Direction);
			info.SetEnum("Effect", Effect);
			return info;
		}

		public override void SetObjectData(SaveInfo info)
		{
			base.SetObjectData(info);
			Direction = info.GetEnum("Direction", AnimationDirection.Horizontal);
			Effect = info.GetEnum("Effect", AnimationEffect.In);
		}

		private Brush _oldMaskBrush;
		private bool _maskSaved;
        private AnimationEffect _effect;
        private AnimationDirection _direction;
	}
}
