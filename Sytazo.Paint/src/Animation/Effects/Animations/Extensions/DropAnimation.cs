/*
 * Slides the owner down into place. InitializeStoryboard wraps the owner's current RenderTransform
 * in a group behind a new TranslateTransform, then animates that translation's Y from -300 to 0.
 * OnCompleted clears the animation and restores the transform that InitializeStoryboard saved.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions
{
    public class DropAnimation : DirectAnimation
    {
        /// <summary>
        /// 保存当前 Owner 的 RenderTransform
        /// </summary>
        private Transform? _saveRenderTransform;

        public DropAnimation()
        {
            Initialize();
        }

        public DropAnimation(Element owner) : base(owner)
        {
            Initialize();
        }

        private void Initialize()
        {
            // Both constructors set this. ElasticEase defaults to EaseOut, so Y overshoots 0 and
            // oscillates before it settles.
            EasingFunction = new ElasticEase();
        }

        protected override void InitializeStoryboard()
        {
            _saveRenderTransform = Owner.RenderTransform;

            TranslateTransform translateTransform = new();

            TransformGroup transformGroup = new();
            // The property path below reaches this translation as index 0, so it must stay the
            // first child, with the saved transform after it.
            transformGroup.Children.Add(translateTransform);
            transformGroup.Children.Add(_saveRenderTransform);

            Owner.RenderTransform = transformGroup;

            DoubleAnimation animation = new()
            {
                From = -300,
                To = 0,
                Duration = Duration,
                EasingFunction = EasingFunction,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio
            };

            Storyboard.SetTarget(animation, Owner);
            Storyboard.SetTargetProperty(animation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(TranslateTransform.Y)"));

            CustomStoryboard.Children.Clear();
            CustomStoryboard.Children.Add(animation);
        }

        protected override void OnCompleted()
        {
            // 废除动画
            Owner.BeginAnimation(UIElement.RenderTransformProperty, null);

            // 还原 UIElement.RenderTransformProperty
            Owner.RenderTransform = _saveRenderTransform;
            base.OnCompleted();
        }
    }
}
