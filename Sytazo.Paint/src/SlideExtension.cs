/*
 * Extension methods that read and write a slide's transition settings through a
 * SlideTransitionExtension stored on the slide. GetTransition finds the slide's single such
 * extension or, when it has none, creates and attaches one, so every getter and setter here works
 * on the same instance, and even a getter adds an extension to a slide that lacked one.
 */
using System;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint
{
    public static class SlideExtension
    {
        public static SlideTransitionExtension GetTransition(this Slide slide)
        {
            var slideTransitionExtension = slide.Extensions.GetSingleExtension<Slide, SlideTransitionExtension>();

            if (slideTransitionExtension is not null)
            {
                return slideTransitionExtension;
            }

            // A new extension starts with its own defaults: a null key and a half-second duration.
            slideTransitionExtension = new SlideTransitionExtension();
            slide.Extensions.Add(slideTransitionExtension);

            return slideTransitionExtension;
        }

        public static string GetTransitionKey(this Slide slide)
        {
            return slide.GetTransition().TransitionKey;
        }

        public static void SetTransitionKey(this Slide slide, string key)
        {
            slide.GetTransition().TransitionKey = key;
        }

        public static TimeSpan GetDuration(this Slide slide)
        {
            return slide.GetTransition().Duration;
        }

        public static void SetDuration(this Slide slide, TimeSpan duration)
        {
            slide.GetTransition().Duration = duration;
        }
    }
}
