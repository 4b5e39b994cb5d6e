/*
 * Scales the owner element from StartScale to EndScale around ScaleCenter. InitializeStoryboard
 * wraps the owner's existing RenderTransform in a TransformGroup with a new ScaleTransform and
 * builds one DoubleAnimation per axis for the CustomStoryboard. OnCompleted removes the group and
 * puts back the saved transform. Scales and centre are stored in and restored from
 * AnimationSaveInfo.
 */
using System.Windows;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework.Animations;
using Sytazo.Storage.Standard;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using ScaleTransform = System.Windows.Media.ScaleTransform;
using Transform = System.Windows.Media.Transform;
using TransformGroup = System.Windows.Media.TransformGroup;

namespace Sytazo.Paint.Animation.Effects.Animations {
    /// <summary>
    /// 表示一种缩放动画。
    /// </summary>
    public class ScaleAnimation : DirectAnimation {
        /// <summary>
        /// 缩放动画开始前的缩放比。
        /// </summary>
        public Size StartScale {
            get => startScale;
            set {
                // A size with any negative component is replaced entirely by the default. For
                // example, StartScale (-1, 2) becomes (0, 0), not (0, 2).
                if (!Validate(value)) {
                    value = DefaultStartScale;
                }
                startScale = value;
                OnPropertyChanged("StartScale");
            }
        }

        /// <summary>
        /// 缩放动画结束后的缩放比。
        /// </summary>
        [AnimationProperty(AnimationProperty.ZoomScale)]
        public Size EndScale {
            get => endScale;
            set {
                if (!Validate(value)) {
                    value = DefaultEndScale;
                }
                endScale = value;
                OnPropertyChanged("EndScale");
            }
        }

        /// <summary>
        /// 缩放的中心点。
        /// </summary>
        public Point ScaleCenter {
            get => center;
            set {
                center = value;
                OnPropertyChanged("ScaleCenter");
            }
        }

        /// <summary>
        /// By default the element grows from zero size to its natural size. These fields are set
        /// before either constructor body calls Initialize.
        /// </summary>
        readonly Size DefaultStartScale = new Size(0, 0);
        readonly Size DefaultEndScale = new Size(1, 1);

        Transform oldRenderTransform;
        Size startScale;
        Size endScale;
        Point center;

        internal ScaleAnimation() {
            Initialize();
        }

        /// <summary>
        /// 初始化 <see cref="ScaleAnimation"/> 类的实例。
        /// </summary>
        /// <param name="owner">动画的所有者。</param>
        public ScaleAnimation(UIElement owner) : base(owner) {
            Initialize();
        }

        protected override void InitializeStoryboard() {
            // Saved so OnCompleted can restore it. Running this method twice before completion
            // would save the group built by the first run.
            oldRenderTransform = Owner.RenderTransform;

            var scaleTransform =
            new ScaleTransform() {CenterX = ScaleCenter.X, CenterY = ScaleCenter.Y};
            var transformGroup = new TransformGroup();
            // The old transform must be child 0 and the scale child 1, because both property paths
            // below index Children[1].
            transformGroup.Children.Add(oldRenderTransform);
            transformGroup.Children.Add(scaleTransform);
            Owner.RenderTransform = transformGroup;


            // Both axes share the same duration and easing ratios, so width and height scale
            // together.
            var scaleAnimation = new System.Windows.Media.Animation.DoubleAnimation() {
                Duration = Duration, AccelerationRatio = this.AccelerationRatio,DecelerationRatio = this.DecelerationRatio
            };

            var scaleAnimationy = new System.Windows.Media.Animation.DoubleAnimation() {
                Duration = Duration, AccelerationRatio = this.AccelerationRatio,DecelerationRatio = this.DecelerationRatio
            };

            Storyboard.SetTarget(scaleAnimation, Owner);
            Storyboard.SetTargetProperty(scaleAnimation,
            new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(ScaleTransform.ScaleX)"));
            // With the defaults, ScaleX and ScaleY each run from 0 to 1.
            scaleAnimation.From = StartScale.Width;
            scaleAnimation.To = EndScale.Width;

            Storyboard.SetTarget(scaleAnimationy, Owner);
            Storyboard.SetTargetProperty(scaleAnimationy,
            new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(ScaleTransform.ScaleY)"));
            scaleAnimationy.From = StartScale.Height;
            scaleAnimationy.To = EndScale.Height;


            // Clearing first stops repeated initialisation from piling up duplicate children.
            CustomStoryboard.Children.Clear();
            CustomStoryboard.Children.Add(scaleAnimation);
            CustomStoryboard.Children.Add(scaleAnimationy);
        }

        protected override void OnCompleted() {
            // Removes any animation on RenderTransform before restoring the saved one, and this
            // happens before base completion logic runs.
            Owner.BeginAnimation(UIElement.RenderTransformProperty, null);
            Owner.RenderTransform = oldRenderTransform;

            base.OnCompleted();
        }

        protected override AnimationSaveInfo GetSaveInfoData() {
            var info = base.GetSaveInfoData();
            info.StartSize = StartScale;
            info.EndSize = EndScale;
            info.Center = ScaleCenter;
            return info;
        }

        protected override void SetSaveInfoData(AnimationSaveInfo saveInfo) {
            // Goes through the setters, so negative saved sizes fall back to the defaults and each
            // value raises a change notification.
            StartScale = saveInfo.StartSize;
            EndScale = saveInfo.EndSize;
            ScaleCenter = saveInfo.Center;
            base.SetSaveInfoData(saveInfo);
        }

        void Initialize() {
            StartScale = DefaultStartScale;
            EndScale = DefaultEndScale;
        }

        static bool Validate(Size size) {
            // Zero is allowed, which lets an element shrink to nothing or start from nothing.
            return size.Width >= 0 && size.Height >= 0;
        }
    }
}
