/*
 * Combines a slide with an opacity change on an owner element, and exposes a saved Orientation
 * that picks the slide direction. The owner-taking constructor runs Initialize, which sets the
 * timing ratios and then has the subclass build its child animations. Orientation is written to
 * and read from the save info, and each set raises a property change that subclasses use to
 * retarget their existing children.
 */
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions
{
    public abstract class TranslateFadeAnimation : ComposedAnimation
    {
        protected readonly double DefaultDisplacement = 150;

        private AnimationOrientation _orientation = AnimationOrientation.BottomToTop;

        [AnimationProperty(AnimationProperty.Orientation)]
        public AnimationOrientation Orientation
        {
            get => _orientation;
            set
            {
                _orientation = value;
                OnPropertyChanged(nameof(Orientation));
            }
        }

        protected TranslateFadeAnimation()
        {
        }


        protected TranslateFadeAnimation(Framework.Element owner) : base(owner)
        {
            Initialize(owner);
        }
        

        protected override AnimationSaveInfo GetSaveInfoData()
        {
            var info = base.GetSaveInfoData();
            info.Orientation = Orientation;
            return info;
        }

        protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
            // Older saves without an orientation keep the current value, which defaults to BottomToTop.
            if (saveInfo.Orientation.HasValue)
            {
                Orientation = saveInfo.Orientation.Value;
            }

            base.SetSaveInfoData(saveInfo);
        }

        protected void Initialize(Framework.Element owner)
        {
            // The ratios are assigned before the children are built because subclasses copy them
            // into their line animations. A DecelerationRatio of 1 makes that motion decelerate
            // over its entire duration.
            AccelerationRatio = 0;
            DecelerationRatio = 1;

            InitializeComposedAnimation(owner);
        }

        public abstract void InitializeComposedAnimation(Framework.Element owner);
    }
}
