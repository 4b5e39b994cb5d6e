/*
 * Reads and changes an element's animations, all of which live in the one observable list of its
 * ElementAnimationExtension. GetAnimationExtension creates and adds that extension on first use,
 * so any method here, getters included, may add one to the element. Category methods filter that
 * single list by animation type. The single-item getters and SetAnimation act only on the first
 * match in list order, and replacements keep the replaced item's position, trigger and trigger
 * source.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations;

/// <summary>
/// 元素动画扩展
/// </summary>
public static class ElementExtensions
{
    public static IEnumerable<IAnimation> GetAppearanceAnimations(this Element element)
    {
        return element.GetAnimations(AnimationCategory.Appearance);
    }

    public static IAnimation GetAppearanceAnimation(this Element element)
    {
        // Null when the element has no appearance animation.
        return element.GetAppearanceAnimations()
                      .FirstOrDefault();
    }

    public static void SetAppearanceAnimation(this Element element, IAnimation animation)
    {
        element.SetAnimation(AnimationCategory.Appearance, animation);
    }

    public static IEnumerable<IAnimation> GetDisappearanceAnimations(this Element element)
    {
        return element.GetAnimations(AnimationCategory.Disappearance);
    }

    public static IAnimation GetDisappearanceAnimation(this Element element)
    {
        return element.GetDisappearanceAnimations()
                      .FirstOrDefault();
    }

    public static void SetDisappearanceAnimation(this Element element, IAnimation animation)
    {
        element.SetAnimation(AnimationCategory.Disappearance, animation);
    }

    public static IEnumerable<IAnimation> GetEmphasisAnimations(this Element element)
    {
        return element.GetAnimations(AnimationCategory.Emphasis);
    }

    public static IAnimation GetEmphasisAnimation(this Element element)
    {
        return element.GetEmphasisAnimations()
                      .FirstOrDefault();
    }

    public static void SetEmphasisAnimation(this Element element, IAnimation animation)
    {
        element.SetAnimation(AnimationCategory.Emphasis, animation);
    }

    public static void AddAnimation(this Element element, [NotNull] IAnimation animation)
    {
        if (animation == null)
        {
            throw new ArgumentNullException(nameof(animation));
        }

        element.GetAnimations()
               .Add(animation);
    }

    public static void AddAnimations(this Element element, IEnumerable<IAnimation> animations)
    {
        // Null items are skipped silently, unlike AddAnimation, which throws.
        foreach (var animation in animations.Where(x => x is not null))
        {
            element.GetAnimations()
                   .Add(animation);
        }
    }

    public static void RemoveAnimation(this Element element, [NotNull] IAnimation animation)
    {
        if (animation == null)
        {
            throw new ArgumentNullException(nameof(animation));
        }
        var animations = element.GetAnimations();
        // Only the first occurrence is removed; an animation not in the list is ignored.
        var index = animations.IndexOf(animation);
        if (index >= 0)
        {
            animations.RemoveAt(index);
        }
    }

    public static void RemoveAnimations(this Element element, IEnumerable<IAnimation> animations)
    {
        // Items not found are ignored and do not stop the loop.
        foreach (var animation in animations)
        {
            var anim = element.GetAnimations();
            var index = anim.IndexOf(animation);
            if (index >= 0)
            {
                anim.RemoveAt(index);
            }
        }
    }

    public static void ClearAnimations(this Element element)
    {
        element.GetAnimations()
               .Clear();
    }

    public static void ClearAnimations(this Element element, AnimationCategory category)
    {
        // ToList takes a snapshot of the lazy category query, since removing while it enumerates
        // the same collection would throw.
        var animations = element.GetAnimations(category)
                                .ToList();
        element.RemoveAnimations(animations);
    }

    public static ObservableCollection<IAnimation> GetAnimations(this Element element)
    {
        return element.GetAnimationExtension()
                      .Animations;
    }

    public static ElementAnimationExtension GetAnimationExtension(this Element element)
    {
        // If several such extensions exist, the first one is used.
        var maybeExtension = element.Extensions.OfType<ElementAnimationExtension>()
                                    .FirstOrDefault();
        if (maybeExtension != null)
        {
            return maybeExtension;
        }

        maybeExtension = new ElementAnimationExtension();
        element.Extensions.Add(maybeExtension);

        return maybeExtension;
    }

    public static IEnumerable<IAnimation> GetAnimations(this Element element, AnimationCategory category)
    {
        var extension = element.GetAnimationExtension();
        // Deferred: the filter runs on each enumeration and reflects later changes; null entries
        // give null through ?. and never match.
        return extension.Animations.Where(x => x?.GetAnimationType() == category);
    }

    public static void SetAnimation(this Element element, AnimationCategory category, IAnimation animation)
    {
        // A snapshot taken before the collection is changed below.
        var setList = element.GetAnimations(category)
                             .ToArray();
        if (setList.Any())
        {
            var animations = element.GetAnimations();
            // Only the first animation of the category is replaced or removed, and others of that
            // category stay; e.g. [Appear1, Emph1, Appear2] with a new Appearance X becomes [X,
            // Emph1, Appear2], with X taking Appear1's trigger and source.
            var addAnimationLaterItem = setList.First();
            var setAnimationIndex = animations.IndexOf(addAnimationLaterItem);
            if (setAnimationIndex < 0)
            {
                throw new IndexOutOfRangeException();
            }
            // Null removes just that first match.
            if (animation == null)
            {
                animations.RemoveAt(setAnimationIndex);
                return;
            }
            animation.SetTrigger(addAnimationLaterItem.GetTrigger());
            animation.SetTriggerSource(addAnimationLaterItem.GetTriggerSource());
            animation.SetAnimationType(category);
            animations[setAnimationIndex] = animation;
        }
        else
        {
            // With nothing in this category, null is a no-op; otherwise the category is set and
            // the animation is appended.
            if (animation == null)
            {
                return;
            }
            animation.SetAnimationType(category);
            element.GetAnimations()
                   .Add(animation);
        }
    }

    /// <summary>
    /// 替换动画
    /// </summary>
    /// <param name="element">元素</param>
    /// <param name="oldAnimation">被替换的动画</param>
    /// <param name="newAnimation">替换上的动画</param>
    public static void ReplaceAnimation(this Element element, IAnimation oldAnimation, IAnimation newAnimation)
    {
        var animations = element.GetAnimations();
        var addAnimationLaterItem = oldAnimation;
        // If the old animation is not in the list, nothing changes, even for a non-null new one.
        var setAnimationIndex = animations.IndexOf(addAnimationLaterItem);
        if (setAnimationIndex >= 0)
        {
            if (newAnimation != null)
            {
                // Trigger and source are copied, but unlike SetAnimation the new animation's
                // category is left as it is.
                newAnimation.SetTrigger(addAnimationLaterItem.GetTrigger());
                newAnimation.SetTriggerSource(addAnimationLaterItem.GetTriggerSource());
                animations[setAnimationIndex] = newAnimation;
            }
            else
            {
                animations.Remove(oldAnimation);
            }
        }
    }
}
