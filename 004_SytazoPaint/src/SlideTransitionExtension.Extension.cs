/*
 * Extension methods that reach a slide's transition key, creating the transition extension on
 * first use.
 */
namespace Sytazo.Paint
{
    public static class SlideExtension
    {
        public static SlideTransitionExtension GetTransition(this Slide slide)
        {
            var transition = slide.Extensions.GetSingleExtension<Slide, SlideTransitionExtension>();
            if (transition != null)
            {
                return transition;
            }

            // When the slide has no transition extension, a new one is added, so even reading the
            // key changes the slide's extension collection.
            transition = new SlideTransitionExtension();
            slide.Extensions.Add(transition);
            return transition;
        }

        public static string GetTransitionKey(this Slide slide)
        {
            return slide.GetTransition().TransitionKey;
        }

        public static void SetTransitionKey(this Slide slide, string key)
        {
            slide.GetTransition().TransitionKey = key;
        }
    }
}
