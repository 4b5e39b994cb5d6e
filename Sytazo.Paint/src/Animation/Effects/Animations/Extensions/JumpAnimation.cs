/*
 * Builds a WPF storyboard that moves an element sideways between two points while it hops. The hop
 * is a repeating vertical bounce, a squash on each landing and a sway of its skew angle. The
 * abstract base wraps the owner's existing render transform in a group with skew, scale and
 * translate children, and every animation targets one of those children by index. JumpInAnimation
 * and JumpOutAnimation choose StartPoint, EndPoint and Angle from Orientation and the parent's
 * width, then call the base, so those values must be set before the base builds anything. When the
 * storyboard completes, the captured transform is put back.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions
{
    public abstract class JumpAnimation : DirectAnimation
    {
        #region Protected Properties

        /// <summary>
        /// Extra distance past the parent's edge that the subclasses add, so the element starts or
        /// ends fully out of view; both constructors set it to 25 on every side.
        /// </summary>
        protected Thickness MarginTolerance { get; set; }

        /// <summary>
        /// Null when Owner is not an Element; the base InitializeStoryboard throws in that case,
        /// but the subclasses and GetAngle read it without a check.
        /// </summary>
        protected Element OwnerElement
        {
            get => Owner as Element;
            private set => Owner = value;
        }

        /// <summary>
        /// Horizontal translate offset where the X animation starts; only X is read.
        /// OnPropertyChanged fires only when the value actually differs.
        /// </summary>
        protected Point StartPoint
        {
            get => _startPoint;
            set
            {
                if (_startPoint != value)
                {
                    _startPoint = value;
                    OnPropertyChanged(nameof(StartPoint));
                }
            }
        }

        protected Point EndPoint
        {
            get => _endPoint;
            set
            {
                if (_endPoint != value)
                {
                    _endPoint = value;
                    OnPropertyChanged(nameof(EndPoint));
                }
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Picks the side the subclasses enter from or exit to; any value other than LeftToRight or
        /// RightToLeft makes their InitializeStoryboard throw when the parent is a
        /// FrameworkElement.
        /// </summary>
        [AnimationProperty(AnimationProperty.Orientation)]
        [AnimationProperty(AnimationProperty.HorizontalOrientation)]
        public AnimationOrientation Orientation
        {
            get => _orientation;
            set => _orientation = value;
        }

        #endregion

        #region Private Properties

        private double TotalSeconds => Duration.TotalSeconds;

        /// <summary>
        /// Length of one hop. E.g. a 6 s duration gives 6 hops of 1 s each, and a 3 s duration
        /// gives 2 hops of 1.5 s each.
        /// </summary>
        private double OnceJumpSeconds => TotalSeconds / GetAnimationTimes();

        #endregion

        #region Protected Properties

        /// <summary>
        /// Peak skew in degrees for the sway; the subclasses set it from GetAngle, with a sign that
        /// follows the direction of travel.
        /// </summary>
        protected double Angle
        {
            get => _angle;
            set => _angle = value;
        }

        #endregion

        #region Constructors

        internal JumpAnimation()
        {
            MarginTolerance = new Thickness(25);
            Orientation = AnimationOrientation.LeftToRight;
        }

        public JumpAnimation(Element owner) : base(owner)
        {
            MarginTolerance = new Thickness(25);
            Orientation = AnimationOrientation.LeftToRight;
        }

        #endregion

        #region Inherit Members

        /// <summary>
        /// The group children sit at fixed indices (0 original, 1 skew, 2 scale, 3 translate) that
        /// the property paths below name, so changing the order of the Add calls retargets the
        /// animations.
        /// </summary>
        protected override void InitializeStoryboard()
        {
            if (OwnerElement == null)
            {
                throw new ArgumentException("Owner isn't element!");
            }

            _rotationCenter = Geometry2D.Center(OwnerElement.Bounds);
            // Hop height as an upward (negative) Y offset: twice the outline's external height,
            // but at least 30. E.g. a 10-high outline gives Min(-30, -20) = -30, and a 40-high one
            // gives -80.
            _oncePixelY = Math.Min(-30, -OwnerElement.Outline.GetExternalBounds(true).Height * 2);

            _transform = Owner.RenderTransform;
            var skewTransform = new SkewTransform
            {
                CenterX = _rotationCenter.X,
                CenterY = _rotationCenter.Y
            };
            // The scale centre sits at the bottom edge of the bounds, so the squash keeps the
            // element's base in place.
            var scaleTransform = new ScaleTransform
            {
                CenterX = _rotationCenter.X,
                CenterY = _rotationCenter.Y + OwnerElement.Bounds.Height / 2d
            };
            var translateTransform = new TranslateTransform();
            var transformGroup = new TransformGroup();
            transformGroup.Children.Add(_transform);
            transformGroup.Children.Add(skewTransform);
            transformGroup.Children.Add(scaleTransform);
            transformGroup.Children.Add(translateTransform);
            Owner.RenderTransform = transformGroup;

            // Horizontal travel runs linearly over the whole duration, while the vertical and skew
            // animations repeat once per hop.
            var translateAnimationX = new DoubleAnimation
            {
                From = StartPoint.X,
                To = EndPoint.X,
                Duration = Duration
            };

            // Each hop is an up half plus its auto-reversed down half, so each half lasts
            // OnceJumpSeconds / 2 and there is one repeat per hop.
            var translateAnimationY = new DoubleAnimation
            {
                From = 0,
                To = _oncePixelY,
                Duration = TimeSpan.FromSeconds(OnceJumpSeconds / 2),
                RepeatBehavior = new RepeatBehavior(GetAnimationTimes()),
                AutoReverse = true,
            };

            // The squash starts a quarter hop in and repeats twice per hop. E.g. with 1 s hops,
            // ScaleY drops to 0.7 over 0.25 to 0.5 s and recovers over 0.5 to 0.75 s.
            var scaleAnimationY = new DoubleAnimation
            {
                From = 1,
                To = 0.7,
                BeginTime = TimeSpan.FromSeconds(OnceJumpSeconds / 4),
                Duration = TimeSpan.FromSeconds(OnceJumpSeconds / 4),
                RepeatBehavior = new RepeatBehavior(GetAnimationTimes() * 2),
                AutoReverse = true
            };

            // The skew comes in three pieces on the same property: a lean from 0 to -Angle over
            // the first quarter hop, a repeating sway between -Angle and Angle, and a return from
            // Angle to 0 near the end.
            var skewAnimationFirst = new DoubleAnimation
            {
                From = 0,
                To = -Angle,
                Duration = TimeSpan.FromSeconds(OnceJumpSeconds / 4)
            };

            var skewAnimation = new DoubleAnimation
            {
                From = -Angle,
                To = Angle,
                BeginTime = TimeSpan.FromSeconds(OnceJumpSeconds / 4),
                Duration = TimeSpan.FromSeconds(OnceJumpSeconds / 2),
                RepeatBehavior = new RepeatBehavior(GetAnimationTimes()),
                AutoReverse = true
            };

            var skewAnimationLast = new DoubleAnimation
            {
                From = Angle,
                To = 0,
                BeginTime = TimeSpan.FromSeconds(TotalSeconds - OnceJumpSeconds / 4),
                Duration = TimeSpan.FromSeconds(OnceJumpSeconds / 2)
            };

            Storyboard.SetTarget(skewAnimationFirst, Owner);
            Storyboard.SetTargetProperty(skewAnimationFirst,
                new PropertyPath($"(UIElement.RenderTransform).(TransformGroup.Children)[1].({nameof(SkewTransform.AngleX)})"));
            Storyboard.SetTarget(skewAnimation, Owner);
            Storyboard.SetTargetProperty(skewAnimation,
                new PropertyPath($"(UIElement.RenderTransform).(TransformGroup.Children)[1].({nameof(SkewTransform.AngleX)})"));
            Storyboard.SetTarget(skewAnimationLast, Owner);
            Storyboard.SetTargetProperty(skewAnimationLast,
                new PropertyPath($"(UIElement.RenderTransform).(TransformGroup.Children)[1].({nameof(SkewTransform.AngleX)})"));
            Storyboard.SetTarget(scaleAnimationY, Owner);
            Storyboard.SetTargetProperty(scaleAnimationY,
                new PropertyPath($"(UIElement.RenderTransform).(TransformGroup.Children)[2].({nameof(ScaleTransform.ScaleY)})"));
            Storyboard.SetTarget(translateAnimationX, Owner);
            Storyboard.SetTargetProperty(translateAnimationX,
                new PropertyPath($"(UIElement.RenderTransform).(TransformGroup.Children)[3].({nameof(TranslateTransform.X)})"));
            Storyboard.SetTarget(translateAnimationY, Owner);
            Storyboard.SetTargetProperty(translateAnimationY,
                new PropertyPath($"(UIElement.RenderTransform).(TransformGroup.Children)[3].({nameof(TranslateTransform.Y)})"));
            // Clearing first means a rebuild replaces the animations instead of adding to those
            // from an earlier call.
            CustomStoryboard.Children.Clear();
            CustomStoryboard.Children.Add(skewAnimationFirst);
            CustomStoryboard.Children.Add(skewAnimation);
            CustomStoryboard.Children.Add(skewAnimationLast);
            CustomStoryboard.Children.Add(scaleAnimationY);
            CustomStoryboard.Children.Add(translateAnimationX);
            CustomStoryboard.Children.Add(translateAnimationY);
        }

        /// <summary>
        /// Clears any animation applied directly to RenderTransform, then swaps the transform group
        /// back for the transform captured in InitializeStoryboard.
        /// </summary>
        protected override void OnCompleted()
        {
            Owner.BeginAnimation(UIElement.RenderTransformProperty, null);
            Owner.RenderTransform = _transform;
            base.OnCompleted();
        }

        protected override AnimationSaveInfo GetSaveInfoData()
        {
            var result = base.GetSaveInfoData();
            result.Orientation = Orientation;
            return result;
        }

        /// <summary>
        /// A stored Orientation replaces the current one only when present; a null leaves it
        /// unchanged.
        /// </summary>
        protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
            if (saveInfo.Orientation != null)
            {
                Orientation = saveInfo.Orientation.Value;
            }

            base.SetSaveInfoData(saveInfo);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Gives degrees: the atan of half the horizontal distance per hop over the element's
        /// height plus the hop height, converted from radians. E.g. travel 600, 2 hops, bounds
        /// height 50, hop height 30: atan(600 / 2 / 2 / 80) = atan(1.875), about 61.9°. It reads
        /// StartPoint and EndPoint, so the subclasses set the moving point before calling it.
        /// </summary>
        protected double GetAngle()
        {
            return Math.Atan(Math.Abs(StartPoint.X - EndPoint.X) / GetAnimationTimes() / 2 / (OwnerElement.Bounds.Height + Math.Abs(Math.Min(-30, -OwnerElement.Outline.GetExternalBounds(true).Height * 2)))) / (Math.PI * 2) * 360;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Hop count: the whole seconds of Duration, truncated, with 2 used for anything up to 3.
        /// E.g. 2.9 s gives 2 and 4.7 s gives 4.
        /// </summary>
        private int GetAnimationTimes()
        {
            var result = (int)Math.Truncate(Duration.TotalSeconds);
            return result <= 3 ? 2 : result;
        }

        #endregion

        #region Private Fields

        private AnimationOrientation _orientation;
        private double _angle;
        /// <summary>
        /// The owner's render transform from before the animation; it becomes child 0 of the group
        /// and is restored in OnCompleted.
        /// </summary>
        private Transform _transform;
        private Point _rotationCenter;
        private Point _startPoint;
        private Point _endPoint;
        private double _oncePixelY;

        #endregion
    }

    #region JumpInAnimation

    public class JumpInAnimation : JumpAnimation
    {
        #region Constructors

        internal JumpInAnimation()
        {
        }

        public JumpInAnimation(Element owner) : base(owner)
        {
        }

        #endregion

        #region Inherit Member

        /// <summary>
        /// Sets StartPoint off-screen on the entry side and EndPoint to 0. When the parent is not a
        /// FrameworkElement the switch is skipped, and StartPoint and Angle keep whatever values
        /// they already had.
        /// </summary>
        protected override void InitializeStoryboard()
        {
            var wallElement = OwnerElement.Parent as FrameworkElement;
            if (wallElement != null)
            {
                var wallBounds = OwnerElement.TransformedBounds();

                switch (Orientation)
                {
                    case AnimationOrientation.LeftToRight:
                        // An offset that puts the element's right edge MarginTolerance.Left beyond
                        // the parent's left edge. E.g. left 100, width 50, margin 25 gives 0 - 100
                        // - 50 - 25 = -175.
                        StartPoint = new Point(0 - wallBounds.Left - wallBounds.Width - MarginTolerance.Left, 0);
                        Angle = GetAngle();
                        break;
                    case AnimationOrientation.RightToLeft:
                        // An offset that puts the element's left edge MarginTolerance.Right beyond
                        // the parent's right edge. E.g. parent width 800, left 100 gives 800 - 100
                        // + 25 = 725.
                        StartPoint = new Point(wallElement.ActualWidth - wallBounds.Left + MarginTolerance.Right, 0);
                        Angle = -GetAngle();
                        break;
                    default:
                        throw new InvalidOperationException();
                }
            }

            EndPoint = new Point(0, 0);
            base.InitializeStoryboard();
        }

        #endregion
    }

    #endregion

    #region JumpOutAnimation

    public class JumpOutAnimation : JumpAnimation
    {
        #region Constructors

        internal JumpOutAnimation()
        {
        }

        public JumpOutAnimation(Element owner) : base(owner)
        {
        }

        #endregion

        #region Override Members

        /// <summary>
        /// Mirrors JumpInAnimation: StartPoint is 0 and EndPoint is the off-screen offset, so the
        /// element hops from where it stands out of view.
        /// </summary>
        protected override void InitializeStoryboard()
        {
            var wallElement = OwnerElement.Parent as FrameworkElement;
            if (wallElement != null)
            {
                var wallBounds = OwnerElement.TransformedBounds();
                switch (Orientation)
                {
                    case AnimationOrientation.LeftToRight:
                        // Leaving with LeftToRight orientation exits past the right edge; the mapping is
                        // the reverse of JumpInAnimation.
                        EndPoint = new Point(wallElement.ActualWidth - wallBounds.Left + MarginTolerance.Right, 0);
                        Angle = GetAngle();
                        break;
                    case AnimationOrientation.RightToLeft:
                        // The same left-side offset JumpInAnimation uses to enter with
                        // LeftToRight.
                        EndPoint = new Point(0 - wallBounds.Left - wallBounds.Width - MarginTolerance.Left, 0);
                        Angle = -GetAngle();
                        break;
                    default:
                        throw new InvalidOperationException();
                }
            }

            StartPoint = new Point(0, 0);
            base.InitializeStoryboard();
        }

        #endregion
    }

    #endregion
}
