/*
 * Scales the owner element about a chosen point, using separate start and end factors for X and Y.
 * InitializeStoryboard wraps the element's current render transform and a new ScaleTransform in a
 * TransformGroup. It then builds a fresh storyboard with two animations, one on ScaleX and one on
 * ScaleY of the second group member.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Sytazo.Paint.Effect.Animations
{
    public class ScaleAnimation : DirectAnimation
    {
        /// <summary>
        /// 获取或设置缩放值变更
        /// </summary>
        public float ScaleXStart
        { get; set; }

        /// <summary>
        /// 获取或设置缩放值结束
        /// </summary>
        public float ScaleXEnd
        { get; set; }

        /// <summary>
        /// 获取或设置缩放值变更
        /// </summary>
        public float ScaleYStart
        { get; set; }

        /// <summary>
        /// 获取或设置缩放值结束
        /// </summary>
        public float ScaleYEnd
        { get; set; }

        /// <summary>
        /// 获取或设置缩放动画中心点
        /// </summary>
        public Point ScaleCenter
        {
            get; set;
        }

        public ScaleAnimation(UIElement owner) : base(owner)
        {

        }

        protected override void InitializeStoryboard()
        {
            Transform startTransform = Owner.RenderTransform;
            // The centre is fixed here. With ScaleCenter at (50,50) and ScaleX going from 1 to 2,
            // that point stays in place while the element widens around it.
            ScaleTransform scale = new ScaleTransform()
            {
                CenterX = this.ScaleCenter.X,
                CenterY = this.ScaleCenter.Y,
            };
            TransformGroup transgroup = new TransformGroup();
            transgroup.Children.Add(startTransform);
            // The ScaleTransform must stay the second child, because the property paths below
            // address it as [1].
            transgroup.Children.Add(scale);
            Owner.RenderTransform = transgroup;

            DoubleAnimation animScaleX = new DoubleAnimation();
            DoubleAnimation animScaleY = new DoubleAnimation();

            Storyboard.SetTarget(animScaleX, Owner);
            Storyboard.SetTargetProperty(animScaleX, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(ScaleTransform.ScaleX)"));
            animScaleX.From = ScaleXStart;
            animScaleX.To = ScaleXEnd;

            Storyboard.SetTarget(animScaleY, Owner);
            Storyboard.SetTargetProperty(animScaleY, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(ScaleTransform.ScaleY)"));
            animScaleY.From = ScaleYStart;
            animScaleY.To = ScaleYEnd;

            // Unlike the rotation, this replaces CustomStoryboard with a new instance and leaves
            // FillBehavior unset. WPF's default is HoldEnd, so the end scale stays visible after
            // the storyboard finishes.
            CustomStoryboard = new Storyboard()
            {
                Duration = this.Duration
            };

            CustomStoryboard.Children.Add(animScaleX);
            CustomStoryboard.Children.Add(animScaleY);
        }
    }
}
