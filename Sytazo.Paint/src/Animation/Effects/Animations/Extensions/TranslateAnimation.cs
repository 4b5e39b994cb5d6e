/*
 * Shared base for the slide-in and slide-out effects. It holds the slide direction and the gap to
 * keep beyond the parent's edge, and saves and loads the direction with the animation's save data.
 * It reports no preview support, because its flag is never set. The subclasses turn these values
 * into start and end offsets each time their storyboard is built.
 */
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions
{
    /// <summary>
    /// 平移基类
    /// </summary>
    /// <inheritdoc cref="IAnimationAnnotation"/> 
    public abstract class TranslateAnimation : LineAnimation, IAnimationAnnotation
    {
        /// <summary>
        /// 是否支持预览
        /// </summary>
        private readonly bool _isSupportPreview;

        /// <inheritdoc cref="IAnimationAnnotation.IsSupportPreview"/> 
        bool IAnimationAnnotation.IsSupportPreview => _isSupportPreview;

        /// <summary>
        /// 边距阈值
        /// </summary>
        private Thickness _marginTolerance;

        /// <summary>
        /// 平移朝向
        /// </summary>
        private AnimationOrientation _orientation;

        /// <summary>
        /// 边距阈值
        /// </summary>
        public Thickness MarginTolerance { get => _marginTolerance; set => _marginTolerance = value; }

        /// <summary>
        /// 源元素
        /// </summary>
        public Element? OwnerElement { get => Owner as Element; private set => Owner = value; }

        /// <summary>
        /// 平移朝向
        /// </summary>
        [AnimationProperty(AnimationProperty.Orientation)]
        public AnimationOrientation Orientation
        {
            get => _orientation;
            // Plain storage with no change notification; a new direction takes effect the next
            // time a subclass builds its storyboard.
            set => _orientation = value;
        }

        /// <summary>
        /// 创建动画的实例
        /// </summary>
        protected TranslateAnimation()
        {
            // No owner is given here; OwnerElement is null until an Element owner is assigned.
            Initialize();
        }

        /// <summary>
        /// 创建动画的实例
        /// </summary>
        /// <param name="owner"></param>
        protected TranslateAnimation(Element owner) : base(owner)
        {
            // OwnerElement writes straight through to Owner, so this sets the same element the
            // base constructor received.
            OwnerElement = owner;
            Initialize();
        }

        /// <inheritdoc />
        protected override AnimationSaveInfo GetSaveInfoData()
        {
            var saveInfo = base.GetSaveInfoData();
            // The direction is saved with the base data, so a reload restores the same slide.
            saveInfo.Orientation = Orientation;
            return saveInfo;
        }

        /// <inheritdoc />
        protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
            // Save data without a direction keeps the current value, which starts as RightToLeft.
            if (saveInfo.Orientation.HasValue)
            {
                Orientation = saveInfo.Orientation.Value;
            }
            base.SetSaveInfoData(saveInfo);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Initialize()
        {
            // Defaults: decelerate to a stop, keep a gap of 25 on every side beyond the parent's
            // edge, and slide from right to left.
            AccelerationRatio = 0;
            DecelerationRatio = 1;
            MarginTolerance = new Thickness(25);
            Orientation = AnimationOrientation.RightToLeft;
        }
    }
}
