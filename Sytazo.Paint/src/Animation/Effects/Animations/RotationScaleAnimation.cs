using System.ComponentModel;
using System.Windows;
using Sytazo.Paint.Framework.Animations;
using Sytazo.Storage;

namespace Sytazo.Paint.Animation.Effects.Animations
{
    /// <summary>
    /// 旋转放大动画。
    /// </summary>
    public class RotationScaleAnimation : ComposedAnimation
    {
        Point m_center;

        /// <summary>
        /// 动画中心点。
        /// </summary>
        public Point Center
        {
            get { return m_center; }
            set
            {
                m_center = value;
                OnPropertyChanged(nameof(Center));
            }
        }

        AnimationEffect m_effect;
        public AnimationEffect Effect
        {
            get => m_effect;
            set
            {
                if (m_effect != value)
                {
                    // The scale range is switched before the change notification, so listeners
                    // already see children set for the new effect.
                    ApplyEffect(value);
                    m_effect = value;
                    OnPropertyChanged(nameof(Effect));
                }
            }
        }

        /// <summary>
        /// 缩放动效。
        /// </summary>
        protected ScaleAnimation ScaleAnimation { get; private set; }

        /// <summary>
        /// 旋转动效。
        /// </summary>
        protected RotationAnimation RotationAnimation { get; private set; }

        /// <summary>
        /// This constructor leaves ScaleAnimation and RotationAnimation unset and Children empty
        /// until saved data is loaded; ApplyEffect checks for that.
        /// </summary>
        internal RotationScaleAnimation()
        {
        }

        public RotationScaleAnimation(UIElement owner) : base(owner)
        {
            Initialize(owner);
        }

        /// <summary>
        /// 重写的 属性更改的事件响应函数。
        /// </summary>
        /// <remarks>
        /// 当该组合动画的相应属性更改时，修改子动画中的相应属性。
        /// </remarks>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            if (ScaleAnimation == null || RotationAnimation == null)
                return;
            // Center is pushed on every property change. The scale child takes it as it is, while
            // the rotation child needs it converted from board to owner coordinates, as its
            // storyboard converts it back to board coordinates.
            ScaleAnimation.ScaleCenter = Center;
            RotationAnimation.RotationCenter = RotationAnimation.TransformPointBoardToOwner(Center);
        }

        protected override AnimationSaveInfo GetSaveInfoData()
        {
            var saveInfoData = base.GetSaveInfoData();
            saveInfoData.Center = (Sytazo.Storage.Standard.Point)Center;
            saveInfoData.Effect = Effect;
            return saveInfoData;
        }

        protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
            Center = (Point)saveInfo.Center;
            // Effect is optional in saved data; when it is absent, the current effect is kept.
            if (saveInfo.Effect.HasValue)
            {
                Effect = saveInfo.Effect.Value;
            }
            base.SetSaveInfoData(saveInfo);
            // The base replaces the children with the loaded ones, so Center goes to them from now on.
            ScaleAnimation = Children.OfType<ScaleAnimation>().FirstOrDefault();
            RotationAnimation = Children.OfType<RotationAnimation>().FirstOrDefault();
        }

        void Initialize(UIElement owner)
        {
            // Children copy Duration and the easing ratios when they are created. Later changes
            // reach them through the name-matching copy in the base OnPropertyChanged.
            ScaleAnimation = new ScaleAnimation
            {
                StartScale = new Size(0, 0),
                EndScale = new Size(1, 1),
                Duration = Duration,
                ScaleCenter = Center,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio
            };

            RotationAnimation = new RotationAnimation
            {
                StartAngle = 0,
                EndAngle = 720,
                Duration = Duration,
                RotationCenter = Center,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio
            };
            // Brings the scale range in line with the current Effect, which may already be Out.
            ApplyEffect(Effect);

            if (owner != null)
            {
                ScaleAnimation.Owner = owner;
                RotationAnimation.Owner = owner;
                RotationAnimation.RotationCenter = RotationAnimation.TransformPointBoardToOwner(Center);
            }

            Children.Clear();
            Children.Add(ScaleAnimation);
            Children.Add(RotationAnimation);
        }

        /// <summary>
        /// Only the scale direction depends on Effect; rotation always runs from 0 to 720 degrees.
        /// Effect values other than In and Out leave the range unchanged.
        /// </summary>
        private void ApplyEffect(AnimationEffect effect)
        {
            if (this.ScaleAnimation == null)
                return;
            switch (effect)
            {
                case AnimationEffect.In:
                    ScaleAnimation.StartScale = new Size(0, 0);
                    ScaleAnimation.EndScale = new Size(1, 1);
                    break;
                case AnimationEffect.Out:
                    ScaleAnimation.StartScale = new Size(1, 1);
                    ScaleAnimation.EndScale = new Size(0, 0);
                    break;
            }
        }
    }
}
