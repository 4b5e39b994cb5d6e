/*
 * Builds a storyboard that moves an element along a path geometry while scaling it from StartScale
 * to EndScale. All four animations share Duration and the acceleration and deceleration ratios.
 * Subclasses fill the path through UpdatePath and set both scales before InitializeStoryboard
 * runs. The owner's transform is wrapped in a group with scale at index 1 and translate at index
 * 2, which the property paths address by position, and OnCompleted puts the original transform
 * back.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions
{
    public abstract class PathScaleAnimation : DirectAnimation
    {
        #region Protected Properties

        protected PathGeometry Path => _path;

        /// <summary>
        /// Negative widths or heights fall back to a scale of 0 by 0; the change event fires on
        /// every set, even when the value is equal.
        /// </summary>
        protected Size StartScale
        {
            get => _startScale;
            set
            {
                if (!Validate(value))
                {
                    value = _minScale;
                }
                _startScale = value;
                OnPropertyChanged(nameof(StartScale));
            }
        }

        protected Size EndScale
        {
            get => _endScale;
            set
            {
                // Unlike StartScale, invalid values here fall back to 1 by 1.
                if (!Validate(value))
                {
                    value = _maxScale;
                }

                _endScale = value;
                OnPropertyChanged(nameof(EndScale));
            }
        }

        #endregion

        #region Constructors

        internal PathScaleAnimation()
        {
            _path = new PathGeometry();
        }

        protected PathScaleAnimation(UIElement owner) : base(owner)
        {
            _path = new PathGeometry();
        }

        #endregion

        #region Override Members

        protected override void InitializeStoryboard()
        {
            // Owner must be an Element, because the cast result is dereferenced at once.
            var rotationCenter = Geometry2D.Center((Owner as Element).Bounds);
            _transform = Owner.RenderTransform;
            // Scaling about the centre of the bounds keeps the element centred while it grows or
            // shrinks.
            var scaleTransform = new ScaleTransform
            {
                CenterX = rotationCenter.X,
                CenterY = rotationCenter.Y
            };
            var translateTransform = new TranslateTransform();
            var transformGroup = new TransformGroup();
            transformGroup.Children.Add(_transform);
            transformGroup.Children.Add(scaleTransform);
            transformGroup.Children.Add(translateTransform);
            Owner.RenderTransform = transformGroup;

            // The path's X and Y coordinates become the translate offsets, so a path that begins
            // at 0,0 starts the element where it stands.
            var translateAnimationX = new DoubleAnimationUsingPath
            {
                PathGeometry = Path,
                Duration = Duration,
                Source = PathAnimationSource.X,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio
            };
            var translateAnimationY = new DoubleAnimationUsingPath
            {
                PathGeometry = Path,
                Duration = Duration,
                Source = PathAnimationSource.Y,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio
            };

            // ScaleX and ScaleY run separately, so a Size with unequal width and height stretches
            // the element.
            var scaleAnimationX = new DoubleAnimation
            {
                From = StartScale.Width,
                To = EndScale.Width,
                Duration = Duration,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio
            };
            var scaleAnimationY = new DoubleAnimation
            {
                From = StartScale.Height,
                To = EndScale.Height,
                Duration = Duration,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio
            };

            Storyboard.SetTarget(scaleAnimationX, Owner);
            Storyboard.SetTargetProperty(scaleAnimationX,
                new PropertyPath($"(UIElement.RenderTransform).(TransformGroup.Children)[1].({nameof(ScaleTransform.ScaleX)})"));
            Storyboard.SetTarget(scaleAnimationY, Owner);
            Storyboard.SetTargetProperty(scaleAnimationY,
                new PropertyPath($"(UIElement.RenderTransform).(TransformGroup.Children)[1].({nameof(ScaleTransform.ScaleY)})"));
            Storyboard.SetTarget(translateAnimationX, Owner);
            Storyboard.SetTargetProperty(translateAnimationX,
                new PropertyPath($"(UIElement.RenderTransform).(TransformGroup.Children)[2].({nameof(TranslateTransform.X)})"));
            Storyboard.SetTarget(translateAnimationY, Owner);
            Storyboard.SetTargetProperty(translateAnimationY,
                new PropertyPath($"(UIElement.RenderTransform).(TransformGroup.Children)[2].({nameof(TranslateTransform.Y)})"));
            // Clearing first lets a rebuild replace the earlier animations instead of adding to
            // them.
            CustomStoryboard.Children.Clear();
            CustomStoryboard.Children.Add(scaleAnimationX);
            CustomStoryboard.Children.Add(scaleAnimationY);
            CustomStoryboard.Children.Add(translateAnimationX);
            CustomStoryboard.Children.Add(translateAnimationY);
        }

        protected override void OnCompleted()
        {
            // Removes any direct animation on RenderTransform, then restores the transform
            // captured before the group was installed.
            Owner.BeginAnimation(UIElement.RenderTransformProperty, null);
            Owner.RenderTransform = _transform;
            base.OnCompleted();
        }

        #endregion

        #region Utility

        /// <summary>
        /// Replaces the figures of <see cref="Path"/> with those of the path data, in the element's
        /// own units; no data leaves the path as it is.
        /// </summary>
        protected void UpdatePath(string pathData)
        {
            if (!string.IsNullOrEmpty(pathData))
            {
                _path.Figures = PathFigureCollection.Parse(pathData);
            }
        }

        private static bool Validate(Size size)
        {
            // Zero counts as valid; only negative components are rejected.
            return size.Width >= 0 && size.Height >= 0;
        }

        #endregion

        /// <summary>
        /// Created once, with only its Figures replaced later, so the storyboard and subclasses
        /// always share this one instance.
        /// </summary>
        private readonly PathGeometry _path;
        private readonly Size _minScale = new Size(0, 0);
        private readonly Size _maxScale = new Size(1, 1);
        private Transform _transform;
        private Size _startScale;
        private Size _endScale;
    }
}
