/*
 * Reveals an element through a star-shaped opacity mask that grows or shrinks. Initialize loads
 * the star image and records its size. InitializeStoryboard replaces the owner's opacity mask with
 * an image brush of that star and animates the brush's centered scale from StartSize to EndSize,
 * expressed as multiples of the image size. OnCompleted drops the animation and puts the saved
 * mask back, and the save methods carry the two sizes.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Sytazo.Paint.Framework.Animations;
using Sytazo.Storage.Standard;
using Brush = System.Windows.Media.Brush;
using ImageBrush = System.Windows.Media.ImageBrush;
using Uri = System.Uri;

namespace Sytazo.Paint.Animation.Effects.Animations
{
    /// <summary>
    /// 星光动画.
    /// </summary>
    public class StarAnimation : DirectAnimation
    {
        #region 公开属性

        /// <summary>
        /// 获取或设置动画 起始尺寸.
        /// </summary>
        public Sytazo.Storage.Standard.Size StartSize
        {
            get { return (Sytazo.Storage.Standard.Size)startSize; }
            set
            {
                startSize = (System.Windows.Size)value;
                OnPropertyChanged("StartSize");
            }
        }

        /// <summary>
        /// 获取或设置动画 结束尺寸.
        /// </summary>
        public Sytazo.Storage.Standard.Size EndSize
        {
            get { return (Sytazo.Storage.Standard.Size)endSize; }
            set
            {
                endSize = (System.Windows.Size)value;
                OnPropertyChanged("EndSize");
            }
        }

        /// <summary>
        /// 星炫图的大小.
        /// </summary>
        public Sytazo.Storage.Standard.Size StarSize {
            // StarSize is set only from the loaded bitmap's width and height in Initialize, and it
            // is the divisor for every scale factor.
            get { return starSize; }
            private set { starSize = value; }
        }

        private Sytazo.Storage.Standard.Size starSize;
        /// <summary>
        /// The start size of 0 by 0 makes the star grow from nothing by default. EndSize stays 100
        /// by 100 unless Initialize replaces it with the owner's actual size.
        /// </summary>
        private System.Windows.Size startSize = new System.Windows.Size(0, 0);
        private System.Windows.Size endSize = new System.Windows.Size(100, 100);

        /// <summary>
        /// 动画 BitmapImage 资源.
        /// </summary>
        private BitmapImage bitmapImage;

        private Brush originalOpacityMask;
        /// <summary>
        /// This flag stops the star mask from being saved as the original when the storyboard is
        /// rebuilt before OnCompleted runs; OnCompleted resets it for the next play.
        /// </summary>
        private bool maskSaved;

        #endregion

        #region 构造函数

        internal StarAnimation()
        {
            Initialize(null);
        }

        /// <summary>
        /// 初始化星光动画对象.  
        /// </summary>
        /// <param name="owner">动画所归属的元素.</param>
        public StarAnimation(UIElement owner) : base(owner)
        {
            Initialize(owner);
        }

        #endregion

        #region 公开方法

        protected override void InitializeStoryboard()
        {
            ImageBrush watermarkMask = new ImageBrush
            {
                ImageSource = bitmapImage,
                RelativeTransform = new ScaleTransform { CenterX = 0.5, CenterY = 0.5 },
            };

            // 保存会被覆盖的 OpacityMask.
            if (!maskSaved)
            {
                originalOpacityMask = Owner.OpacityMask;
                maskSaved = true;
            }

            // 设置星光 OpacityMask.
            Owner.OpacityMask = watermarkMask;

            // The scale is the target size divided by the image size. For example, an image 200
            // wide with StartSize 0 and EndSize 400 animates ScaleX from 0 to 2.
            DoubleAnimation opacityMaskScaleXAnimation = new DoubleAnimation
            {
                Duration = Duration,
                From = StartSize.Width / StarSize.Width,
                To = EndSize.Width / StarSize.Width,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio,
            };

            DoubleAnimation opacityMaskScaleYAnimation = new DoubleAnimation
            {
                Duration = Duration,
                From = StartSize.Height / StarSize.Height,
                To = EndSize.Height / StarSize.Height,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio,
            };
                        
            Storyboard.SetTarget(opacityMaskScaleXAnimation, Owner);
            // These paths reach into the mask created above, so they rely on OpacityMask being
            // this ImageBrush with a ScaleTransform as its RelativeTransform.
            Storyboard.SetTargetProperty(opacityMaskScaleXAnimation, new PropertyPath("OpacityMask.RelativeTransform.(ScaleTransform.ScaleX)"));

            Storyboard.SetTarget(opacityMaskScaleYAnimation, Owner);
            Storyboard.SetTargetProperty(opacityMaskScaleYAnimation, new PropertyPath("OpacityMask.RelativeTransform.(ScaleTransform.ScaleY)"));

            CustomStoryboard.Children.Clear();
            CustomStoryboard.Children.Add(opacityMaskScaleXAnimation);
            CustomStoryboard.Children.Add(opacityMaskScaleYAnimation);
        }
        
        protected override void OnCompleted()
        {
            // 先移除 Storyboard 动画，再重置 OpacityMask，否则OpacityMask会保留水印动画停止那一刻的快照
            Owner.BeginAnimation(UIElement.OpacityMaskProperty, null);
            Owner.OpacityMask = originalOpacityMask;
            maskSaved = false;

            base.OnCompleted();
        }

        protected override AnimationSaveInfo GetSaveInfoData()
        {
            AnimationSaveInfo saveInfo = base.GetSaveInfoData();
            saveInfo.StartSize = StartSize;
            saveInfo.EndSize = EndSize;

            return saveInfo;
        }

        protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
            // The sizes are assigned without checks, and each raises a change notification before
            // base data is applied.
            StartSize = saveInfo.StartSize;
            EndSize = saveInfo.EndSize;
            base.SetSaveInfoData(saveInfo);
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 加载星光图片并初始化尺寸.
        /// </summary>
        /// <param name="owner">动画所归属的元素.</param>
        private void Initialize(UIElement owner)
        {
            Uri imageUri = Global.MakePackUri("Effects/Animations/Resources/Star.png");
            bitmapImage = new BitmapImage(imageUri);

            this.StarSize = (Sytazo.Storage.Standard.Size)new System.Windows.Size(bitmapImage.Width, bitmapImage.Height);

            // Only a FrameworkElement has an actual size, and the internal constructor passes
            // null, so its EndSize stays 100 by 100. Before layout, ActualWidth and ActualHeight
            // are 0, which gives a zero end size.
            if (owner is FrameworkElement element)
            {
                this.EndSize = (Sytazo.Storage.Standard.Size)new System.Windows.Size(element.ActualWidth, element.ActualHeight);
            }
        }

        #endregion


    }
}
