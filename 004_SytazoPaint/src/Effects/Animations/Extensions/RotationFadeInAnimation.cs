/*
 * Plays a fade-in and a rotation-in together as one composed entry, with both children given this
 * composition's Duration and ratios. The internal constructor builds the children with no owner.
 */
namespace Sytazo.Paint.Effects.Animations.Extensions
{
    public class RotationFadeInAnimation : ComposedAnimation
    {
        internal RotationFadeInAnimation()
        {
            Initialize(null);
        }

        public RotationFadeInAnimation(Element owner) : base(owner)
        {
            Initialize(owner);
        }

        private void Initialize(Element owner)
        {
            // Set before the children are built, so the initializers below copy 0.7 and 0.3.
            AccelerationRatio = 0.7;
            DecelerationRatio = 0.3;
            // The initializer runs after FadeInAnimation's constructor, so these ratios replace
            // its own 1 and 0; in the same way, RotationInAnimation's DecelerationRatio of 1 is
            // replaced.
            var fadeInAnimation = new FadeInAnimation(owner)
                                  {
                                      Duration = Duration,
                                      AccelerationRatio = AccelerationRatio,
                                      DecelerationRatio = DecelerationRatio
                                  };
            var rotationInAnimation = new RotationInAnimation(owner)
                                      {
                                          Duration = Duration,
                                          AccelerationRatio = AccelerationRatio,
                                          DecelerationRatio = DecelerationRatio
                                      };
            // Cleared first so Children holds exactly the two animations built here.
            Children.Clear();
            Children.Add(fadeInAnimation);
            Children.Add(rotationInAnimation);
        }
    }
}
