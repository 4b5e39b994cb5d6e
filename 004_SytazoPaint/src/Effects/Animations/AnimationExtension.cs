using System;
using System.Linq;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    ///  Provides method for animation extensions. 
    /// </summary>
    public static class AnimationExtension
    {
        /// <summary>
        /// Gets the animation's id.
        /// </summary>
        /// <param name="animation">The animation.</param>
        /// <returns></returns>
        public static string GetId(this IAnimation animation)
        {
            return GetInfoExtension(animation).Id;
        }

        /// <summary>
        /// Sets the animation's id.
        /// </summary>
        /// <param name="animation">The animation.</param>
        /// <param name="id">The specified id.</param>
        internal static void SetId(this IAnimation animation, string id)
        {
            GetInfoExtension(animation).Id = id;
        }

        /// <summary>
        /// Sets a new id for the animation.
        /// </summary>
        /// <param name="animation">The animation.</param>
        public static void SetNewId(this IAnimation animation)
        {
            GetInfoExtension(animation).Id = AnimationInfoExtension.NextNewId();
        }

        /// <summary>
        /// Gets the animation's number.
        /// </summary>
        /// <param name="animation">The animation.</param>
        /// <returns></returns>
        public static int GetNumber(this IAnimation animation)
        {
            return GetInfoExtension(animation).Number;
        }

        /// <summary>
        /// Sets the animation's number.
        /// </summary>
        /// <param name="animation">The animation.</param>
        /// <param name="number">The specifed number.</param>
        public static void SetNumber(this IAnimation animation, int number)
        {
            GetInfoExtension(animation).Number = number;
        }

        /// <summary>
        /// Sets the animation's trigger.
        /// </summary>
        /// <param name="animation">The animation.</param>
        /// <param name="trigger">The specified trigger.</param>
        /// <param name="triggerSource">The trigger source.</param>
        /// <exception cref="System.ArgumentNullException">animation</exception>
        public static void SetTrigger(this IAnimation animation, AnimationTrigger trigger, string triggerSource = null)
        {
            var infoExtension = GetInfoExtension(animation);

            if (string.IsNullOrEmpty(triggerSource))
                triggerSource = string.Empty;

            infoExtension.Trigger = trigger;
            infoExtension.TriggerSource = triggerSource;
        }

        /// <summary>
        /// Gets the animation's trigger source.
        /// </summary>
        /// <param name="animation">The animation.</param>
        /// <returns></returns>
        public static string GetTriggerSource(this IAnimation animation)
        {
            return GetInfoExtension(animation).TriggerSource;
        }

        /// <summary>
        /// Sets the animation's trigger source.
        /// </summary>
        /// <param name="animation">The animation.</param>
        /// <param name="source">The specified source.</param>
        public static void SetTriggerSource(this IAnimation animation, string source)
        {
            var infoExtension = GetInfoExtension(animation);

            if (string.IsNullOrEmpty(source))
                source = string.Empty;

            infoExtension.TriggerSource = source;
        }

        /// <summary>
        /// Determines whether the animation has trigger source.
        /// </summary>
        /// <param name="animation">The animation.</param>
        /// <returns>
        ///   <c>true</c> if it has trigger source; otherwise, <c>false</c>.
        /// </returns>
        public static bool HasTriggerSource(this IAnimation animation)
        {
            return !string.IsNullOrEmpty(GetTriggerSource(animation));
        }

        /// <summary>
        /// Gets the animation's trigger.
        /// </summary>
        /// <param name="animation">The animation.</param>
        /// <returns></returns>
        public static AnimationTrigger GetTrigger(this IAnimation animation)
        {
            return GetInfoExtension(animation).Trigger;
        }

        /// <summary>
        /// Sets the animation's category.
        /// </summary>
        /// <param name="animation">The animation.</param>
        /// <param name="category">The animation type.</param>
        /// <exception cref="System.ArgumentNullException">animation</exception>
        public static void SetAnimationType(this IAnimation animation, AnimationCategory category)
        {
            GetInfoExtension(animation).AnimationCategory = category;
        }

        /// <summary>
        /// Gets the animation's category.
        /// </summary>
        /// <param name="animation">The animation.</param>
        /// <returns></returns>
        public static AnimationCategory GetAnimationType(this IAnimation animation)
        {
            return GetInfoExtension(animation).AnimationCategory;
        }

        /// <summary>
        /// Gets the animation's information extension.
        /// If none, the new extension will be added.
        /// </summary>
        /// <param name="animation">The animation.</param>
        /// <exception cref="System.ArgumentNullException">animation</exception>
        public static AnimationInfoExtension GetInfoExtension(IAnimation animation)
        {
            if (animation == null)
                throw new ArgumentNullException("animation");

            var infoExtension = animation.Extensions.OfType<AnimationInfoExtension>().FirstOrDefault();

            if (infoExtension != null)
                return infoExtension;

            infoExtension = new AnimationInfoExtension();

            animation.Extensions.Add(infoExtension);

            return infoExtension;
        }
    }
}
