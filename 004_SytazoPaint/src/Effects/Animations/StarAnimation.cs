/*
 * Reveals the owner element through a star-shaped opacity mask whose scale is animated from
 * StartSize to EndSize. Initialize loads the star bitmap, and its dimensions become StarSize, the
 * unit that turns the requested sizes into scale factors. InitializeStoryboard saves the owner's
 * opacity mask once and installs an ImageBrush of the star, and OnCompleted removes the animation
 * and restores that mask. StartSize and EndSize are saved and restored, while StarSize always
 * comes from the image.
 */
using Sytazo.Paint.CustomProperties;
using System;
using System.Windows.Media.Animation;
using System.Windows;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// 表示一个星星动画类。
    /// </summary>
    public class StarAnimation : DirectAnimation
    {
        /// <summary>
        /// 获取或设置具有星星效果的动画的开始状态的大小。
        /// </summary>
        [Property("DefaultStartStarSize")]
        public Sytazo.Storage.Standard.Size StartSize { get { return _start; } set { _start = value; OnPropertyChanged("StartSize"); } }

        /// <summary>
        /// 获取或设置具有星星效果的动画的结束状态的大小。
        /// </summary>
        [Property("DefaultEndStarSize")]
        public Sytazo.Storage.Standard.Size EndSize { get { return _end; } set { _end = value; OnPropertyChanged("EndSize"); } }

        /// <summary>
        /// 获取或设置星星的大小。
        /// </summary>
        /// <value>星星的大小。</value>
        public Sytazo.Storage.Standard.Size StarSize { get; private set; }

        /// <summary>
        /// 用于内部构造的构造函数。
        /// </summary>
        internal StarAnimation()
        {
            // Without an owner there is no element to measure, so EndSize keeps its 100 by 100
            // default.
            Initialize(null);
        }

        /// <summary>
        /// 初始化<see cref="StarAnimation"/>类的新实例。
        /// </summary>
        /// <param name="owner"><see cref="StarAnimation"/>的拥有者<see cref="UIElement"/></param>
        public StarAnimation(UIElement owner)
            : base(owner)
        {
            Initialize(owner);
        }

        /// <summary>
        /// 初始化动画的动画。
        /// </summary>
        protected override void	InitializeStoryboard()
        {
            // The ScaleTransform is a relative transform centred at (0.5,0.5), so the star grows
            // or shrinks around the middle of the element rather than from its corner.
            ImageBrush brush = new ImageBrush()
            {
                ImageSource = _starImage,
                RelativeTransform = new ScaleTransform() { CenterX=0.5, CenterY=0.5 }
            };

            // The mask is recorded only on the first build, so a rebuild before completion does
            // not save the star brush as the mask to restore.
            if (!_maskApplied)
            {
                _oldOpacityMask = Owner.OpacityMask;
                _maskApplied = true;
            }
            Owner.OpacityMask = brush;

            // The sizes become scale factors by dividing by the star image size. For example, a
            // star image 50 wide with StartSize width 0 and EndSize width 100 gives ScaleX from 0
            // to 2.
            DoubleAnimation widthAnimation = new DoubleAnimation()
            {
                Duration = Duration,
                From = StartSize.Width / StarSize.Width,
                To = EndSize.Width / StarSize.Width,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio
            };

            DoubleAnimation heightAnimation = new DoubleAnimation()
            {
                Duration = Duration,
                From = StartSize.Height / StarSize.Height,
                To = EndSize.Height / StarSize.Height,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio
            };

            Storyboard.SetTarget(widthAnimation, Owner);
            // The path goes through OpacityMask, so it resolves only while the star brush set
            // above is the owner's mask.
            Storyboard.SetTargetProperty(widthAnimation, new PropertyPath("OpacityMask.RelativeTransform.(ScaleTransform.ScaleX)"));

            Storyboard.SetTarget(heightAnimation, Owner);
            Storyboard.SetTargetProperty(heightAnimation, new PropertyPath("OpacityMask.RelativeTransform.(ScaleTransform.ScaleY)"));

            CustomStoryboard.Children.Clear();
            CustomStoryboard.Children.Add(widthAnimation);
            CustomStoryboard.Children.Add(heightAnimation);
        }

        /// <summary>
        /// 当动画完成后引发。
        /// </summary>
        protected override void	OnCompleted()
        {
            // Animations on OpacityMask are removed before the old mask is assigned back. Clearing
            // the flag lets the next run save the mask again.
            Owner.BeginAnimation(UIElement.OpacityMaskProperty, null);
            Owner.OpacityMask = _oldOpacityMask;
            _maskApplied = false;
            base.OnCompleted();
        }

        /// <summary>
        /// 获取动画的存储的信息。
        /// </summary>
        /// <returns></returns>
        protected override AnimationSaveInfo GetSaveInfoData()
        {
            AnimationSaveInfo result = base.GetSaveInfoData();
            result.StartSize = StartSize;
            result.EndSize = EndSize;
            return result;
        }

        /// <summary>
        /// 通过存储信息还原动画。
        /// </summary>
        /// <param name="saveInfo">动画的存储信息。</param>
        protected override void	SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
            // Both sizes are taken as given, with no validation.
            StartSize = saveInfo.StartSize;
            EndSize = saveInfo.EndSize;
            base.SetSaveInfoData(saveInfo);
        }

        private void Initialize(UIElement owner)
        {
            _starImage = new BitmapImage(new Uri("pack://application:,,,/Sytazo.Paint;component/Framework_/Effects/Animations/Resources/Star.png"));
            // The Width and Height of a BitmapImage are in device-independent units, so StarSize
            // is in those units too.
            StarSize = new System.Windows.Size(_starImage.Width, _starImage.Height);
            FrameworkElement fe = owner as FrameworkElement;
            if (fe != null)
            {
                // ActualWidth and ActualHeight are zero until the element has been laid out, and
                // in that case EndSize becomes 0 by 0.
                EndSize = new System.Windows.Size(fe.ActualWidth, fe.ActualHeight);
            }
        }

        private System.Windows.Size _start = new System.Windows.Size(0, 0);
        private System.Windows.Size _end = new System.Windows.Size(100, 100);
        private BitmapImage _starImage;
        private Brush _oldOpacityMask;
        private bool _maskApplied;
    }
}
