using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// Provides some Element-specific extension methods.
    /// </summary>
    public static class ElementExtensions
    {
        /// <summary>
        /// Gets the element's appearance animations.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        public static IEnumerable<IAnimation> GetAppearanceAnimations(this Element element)
        {
            return GetAnimations(element, AnimationCategory.Appearance);
        }

        /// <summary>
        /// Gets the element's appearance animation.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        public static IAnimation GetAppearanceAnimation(this Element element)
        {
            return GetAppearanceAnimations(element).FirstOrDefault();
        }

        /// <summary>
        /// Sets the element's appearance animation.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="animation">The animation.</param>
        public static void SetAppearanceAnimation(this Element element, IAnimation animation)
        {
            SetAnimation(element, AnimationCategory.Appearance, animation);
        }

        /// <summary>
        /// Gets the element's disappearance animations.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        public static IEnumerable<IAnimation> GetDisappearanceAnimations(this Element element)
        {
            return GetAnimations(element, AnimationCategory.Disappearance);
        }

        /// <summary>
        /// Gets the element's disappearance animation.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        public static IAnimation GetDisappearanceAnimation(this Element element)
        {
            return GetDisappearanceAnimations(element).FirstOrDefault();
        }

        /// <summary>
        /// Sets the element's disappearance animation.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="animation">The animation.</param>
        public static void SetDisappearanceAnimation(this Element element, IAnimation animation)
        {
            SetAnimation(element, AnimationCategory.Disappearance, animation);
        }

        /// <summary>
        /// Gets the element's emphise animations.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        public static IEnumerable<IAnimation> GetEmphasisAnimations(this Element element)
        {
            return GetAnimations(element, AnimationCategory.Emphasis);
        }

        /// <summary>
        /// Gets the element's emphise animation.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        public static IAnimation GetEmphasisAnimation(this Element element)
        {
            return GetEmphasisAnimations(element).FirstOrDefault();
        }

        /// <summary>
        /// Sets the element's emphise animation.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="animation">The animation.</param>
        public static void SetEmphasisAnimation(this Element element, IAnimation animation)
        {
            SetAnimation(element, AnimationCategory.Emphasis, animation);
        }

        /// <summary>
        /// Adds the specified animation to the element's animation collection.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="animation">The animation that is going to be added.</param>
        public static void AddAnimation(this Element element, [NotNull]IAnimation animation)
        {
            if (animation == null)
                throw new System.ArgumentNullException("animation");

            GetAnimations(element).Add(animation);
        }

        /// <summary>
        /// Adds multiple aniamtions to the element's animation collection.
        /// The null items in the collection are ignored.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="animations">The animations.</param>
        public static void AddAnimations(this Element element, IEnumerable<IAnimation> animations)
        {
            foreach (var animation in animations.Where(x => x != null))
            {
                GetAnimations(element).Add(animation);
            }
        }

        /// <summary>
        /// Removes the specified animation from the element's animation collection.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="animation">The animation.</param>
        public static void RemoveAnimation(this Element element, [NotNull]IAnimation animation)
        {
            if (animation == null)
                throw new System.ArgumentNullException("animation");

            var animations = GetAnimations(element);

            int index = animations.IndexOf(animation);

            if (index < 0)
                return;

            animations.RemoveAt(index);

        }

        /// <summary>
        /// Removes multiple animations from the element's animation collection.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="animations">The animations.</param>
        public static void RemoveAnimations(this Element element, IEnumerable<IAnimation> animations)
        {
            foreach (var animation in animations)
            {
                var animationCollection = GetAnimations(element);

                int index = animationCollection.IndexOf(animation);

                if (index < 0)
                    continue;

                animationCollection.RemoveAt(index);
            }
        }

        /// <summary>
        /// Clears the animations.
        /// </summary>
        /// <param name="element">The element.</param>
        public static void ClearAnimations(this Element element)
        {
            GetAnimations(element).Clear();
        }

        /// <summary>
        /// Gets the element's animations.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        public static ObservableCollection<IAnimation> GetAnimations(this Element element)
        {
            return GetAnimationExtension(element).Animations;
        }

        /// <summary>
        /// Gets the animation extension.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        public static ElementAnimationExtension GetAnimationExtension(this Element element)
        {
            var extension = element.Extensions.OfType<ElementAnimationExtension>().FirstOrDefault();

            if (extension != null)
                return extension;

            extension = new ElementAnimationExtension();

            element.Extensions.Add(extension);

            return extension;
        }

        #region Category Methods
        public static IEnumerable<IAnimation> GetAnimations(this Element element, AnimationCategory category)
        {
            return GetAnimationExtension(element).Animations.Where(x => x.GetAnimationType() == category);
        }

        public static void SetAnimation(this Element element, AnimationCategory category, IAnimation animation)
        {
            var animations = GetAnimations(element, category).ToArray();

            if (animations.Any())
            {
                var infos = GetAnimations(element);

                var removeOne = animations.First();

                int index = infos.IndexOf(removeOne);

                if (index < 0)
                    throw new System.IndexOutOfRangeException();

                if (animation == null)
                {
                    infos.RemoveAt(index);
                }
                else
                {
                    animation.SetTrigger(removeOne.GetTrigger());
                    animation.SetTriggerSource(removeOne.GetTriggerSource());
                    animation.SetAnimationType(category);
                    infos[index] = animation;
                }
            }
            else
            {
                if (animation == null)
                    return;

                animation.SetAnimationType(category);
                GetAnimations(element).Add(animation);
            }
        }
        #endregion
    }
}
