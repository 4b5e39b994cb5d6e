/*
 * Scales the owner element from StartScale to EndScale around ScaleCenter, where each Size holds
 * the horizontal factor in Width and the vertical factor in Height. InitializeStoryboard saves the
 * owner's RenderTransform, appends a ScaleTransform after it in a new group and animates ScaleX
 * and ScaleY separately. OnCompleted restores the saved transform. Both scale setters replace
 * invalid sizes with the defaults, which start at zero and end at natural size.
 */
using Sytazo.Paint.CustomProperties;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// 表示一个缩放动画类。
    /// </summary>
    public class ScaleAnimation : DirectAnimation
    {
        /// <summary>
        /// 获取或设置动画开始状态的缩放。
        /// </summary>
        [Property("DefaultStartScale")]
        public Size StartScale { get { return _startScale; } set { if (!Validate(value)) value = _defaultStartScale; _startScale = value; OnPropertyChanged("StartScale"); } }

        /// <summary>
        /// 获取或设置动画结束状态的缩放。
        /// </summary>
        [Property("DefaultEndScale")]
        public Size EndScale { get { return _endScale; } set { if (!Validate(value)) value = _defaultEndScale; _endScale = value; OnPropertyChanged("EndScale"); } }

        /// <summary>
        /// 获取或设置缩放时的中心。
        /// </summary>
        /// <value>缩放是的中心。</value>
        public Point ScaleCenter { get { return _scaleCenter; } set { _scaleCenter = value; OnPropertyChanged("ScaleCenter"); } }

        /// <summary>
        /// 用于内部构造的构造函数。
        /// </summary>
        internal ScaleAnimation()
        {
            Initialize();
        }

        /// <summary>
        /// 初始化<see cref="ScaleAnimation"/>类的新实例。
        /// </summary>
        /// <param name="owner"><see cref="ScaleAnimation"/>的拥有者<see cref="UIElement"/>。</param>
        public ScaleAnimation(UIElement owner)
            : base(owner)
        {
            Initialize();
        }

        /// <summary>
        /// 初始化动画的动画集。
        /// </summary>
        protected override void InitializeStoryboard()
        {
            // The old transform is child 0 and the scale is child 1, so scaling is applied after
            // the existing transform. The property paths below index child 1 and depend on this
            // order.
            _oldTransform = Owner.RenderTransform;
            var scale = new ScaleTransform()
            {
                CenterX = ScaleCenter.X,
                CenterY = ScaleCenter.Y
            };
            
            var transformGroup = new TransformGroup();
            transformGroup.Children.Add(_oldTransform);
            transformGroup.Children.Add(scale);
            Owner.RenderTransform = transformGroup;

            // Width drives the horizontal animation and Height the vertical one. For example,
            // StartScale (0,0) and EndScale (1,0.5) grow the element to full width but only half
            // height.
            DoubleAnimation xAnimation = new DoubleAnimation()
            {
                Duration = Duration,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio,
            };

            DoubleAnimation yAnimation = new DoubleAnimation()
            {
                Duration = Duration,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio
            };

            Storyboard.SetTarget(xAnimation, Owner);
            Storyboard.SetTargetProperty(xAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(ScaleTransform.ScaleX)"));
            xAnimation.From = StartScale.Width;
            xAnimation.To = EndScale.Width;

            Storyboard.SetTarget(yAnimation, Owner);
            Storyboard.SetTargetProperty(yAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(ScaleTransform.ScaleY)"));
            yAnimation.From = StartScale.Height;
            yAnimation.To = EndScale.Height;
            
            CustomStoryboard.Children.Clear();
            CustomStoryboard.Children.Add(xAnimation);
            CustomStoryboard.Children.Add(yAnimation);
        }

        /// <summary>
        /// 当动画完成后引发的事件。
        /// </summary>
        protected override void	OnCompleted()
        {
            // Removing the animation on RenderTransform lets the saved transform be assigned back,
            // which discards the group.
            Owner.BeginAnimation(UIElement.RenderTransformProperty, null);
            Owner.RenderTransform = _oldTransform;
            base.OnCompleted();
        }

        /// <summary>
        /// 获取动画的存储的信息。
        /// </summary>
        /// <returns></returns>
        protected override AnimationSaveInfo GetSaveInfoData()
        {
            AnimationSaveInfo result = base.GetSaveInfoData();
            result.StartSize = StartScale;
            result.EndSize = EndScale;
            result.Center = ScaleCenter;
            return result;
        }

        /// <summary>
        /// 通过存储信息还原动画。
        /// </summary>
        /// <param name="saveInfo">动画的存储信息。</param>
        protected override void	SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
            // The values pass through the setters, so a restored negative size is replaced by the
            // default rather than kept.
            StartScale = saveInfo.StartSize;
            EndScale = saveInfo.EndSize;
            ScaleCenter = saveInfo.Center;
            base.SetSaveInfoData(saveInfo);
        }

        private void Initialize()
        {
            // Setting the defaults through the setters means a new instance scales from (0,0),
            // which is invisible, to (1,1), which is natural size, and raises change notifications
            // for both.
            StartScale = _defaultStartScale;
            EndScale = _defaultEndScale;
        }

        private Size _startScale;
        private Size _endScale;
        private Point _scaleCenter;

        private readonly Size _defaultStartScale = new Size(0, 0);
        private readonly Size _defaultEndScale = new Size(1.0, 1.0);
        /// <summary>
        /// A size is valid only when both parts are zero or more. NaN fails both comparisons and is
        /// rejected too. For example, setting StartScale to (-1,2) stores the default (0,0).
        /// </summary>
        private static bool Validate(Size size)
        {
            return (size.Width >= 0 && size.Height >= 0);
        }

        private Transform _oldTransform;
    }
}
