/*
 * Holds an element's animations in one observable list and keeps them in step with the element's
 * save data. Attached records the owning element and makes it the owner of each non-null
 * animation; CreateAnimation later uses that stored element as owner for loaded ones. GetSaveInfo
 * writes one entry per non-null animation, and SetSaveInfo merges saved entries into the list by
 * id, then drops animations whose ids are not saved. Cloning calls SetNewId on each animation, and
 * CloneFinalState empties the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Sytazo.Paint.Animation.Storage;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Storage;

namespace Sytazo.Paint.Animation.Effects.Animations;

/// <summary>
/// 元素动画扩展
/// </summary>
public class ElementAnimationExtension : IExtension<Element>, IExtensionCloneable, IExtensionSavable<ElementSaveInfo>
{
    private readonly ObservableCollection<IAnimation> _animations;
    /// <summary>
    /// Set in Attached and null until then; load errors are not traced while it is null.
    /// </summary>
    private Element _element;

    public ObservableCollection<IAnimation> Animations => _animations;

    public ElementAnimationExtension()
    {
        _animations = new ObservableCollection<IAnimation>();
    }

    public void Attached(Element owner)
    {
        foreach (var animation in Animations.Where(animation => animation is not null))
        {
            animation.Owner = owner;
        }

        _element = owner;
    }

    public void Detached(Element owner)
    {
    }

    public void OnCloned(int seed)
    {
        foreach (var animation in Animations.Where(animation => animation is not null))
        {
            animation.SetNewId();
        }
    }

    public void CloneFinalState()
    {
        Animations.Clear();
    }

    public void GetSaveInfo(ref ElementSaveInfo saveInfo)
    {
        // Capacity counts null entries too, but nulls are skipped, so the list may end up shorter.
        saveInfo.Animations = new List<AnimationSaveInfo>(Animations.Count);

        foreach (var animation in Animations.Where(animation => animation is not null))
        {
            saveInfo.Animations.Add(GetSaveInfo(animation));
        }
    }

    private static AnimationSaveInfo GetSaveInfo(IAnimation animation)
    {
        // The animation supplies its type-specific data first; the common fields are then written
        // over it.
        var saveInfo = animation.GetSaveInfo();
        saveInfo.Type = animation.GetAnimationTypeKey();
        saveInfo.Id = animation.GetId();
        saveInfo.Number = animation.GetNumber();
        saveInfo.Category = animation.GetAnimationType();
        saveInfo.Trigger = animation.GetTrigger();
        saveInfo.TriggerSource = animation.GetTriggerSource();
        return saveInfo;
    }

    public void SetSaveInfo(ElementSaveInfo saveInfo)
    {
        var animations = saveInfo.Animations;
        // A missing list clears every animation; an empty list ends the same way through the
        // removal loop below.
        if (animations == null)
        {
            Animations.Clear();
            return;
        }

        foreach (var animationSaveInfo in animations)
        {
            try
            {
                var newAnimation = CreateAnimation(animationSaveInfo);
                if (newAnimation != null)
                {
                    // Matching by id replaces in place and keeps the list position; e.g. existing
                    // [A, B, C] with saved [B', D] become [A, B', C, D] here, then [B', D] after
                    // the removal loop.
                    var animation = Animations.FirstOrDefault(x => x is not null && x.GetId() == newAnimation.GetId());
                    if (animation != null)
                    {
                        Animations[Animations.IndexOf(animation)] = newAnimation;
                    }
                    else
                    {
                        Animations.Add(newAnimation);
                    }
                }
            }
            catch (Exception e)
            {
                // A failing entry is traced and skipped so the rest still load; an existing
                // animation with that entry's id survives, because its id is still in the saved
                // list.
                _element?.GetSettings<TraceSettings>()?.Tracer.Trace(e);
            }
        }

        // ToArray takes a snapshot because removing from an ObservableCollection while enumerating
        // it throws.
        foreach (var animation in Animations.ToArray().Where(x => x is not null && animations.All(y => y.Id != x.GetId())))
        {
            Animations.Remove(animation);
        }
    }

    private IAnimation CreateAnimation(AnimationSaveInfo saveInfo)
    {
        // A null result becomes an exception, which SetSaveInfo catches and traces.
        var animation = saveInfo.CreateAnimation();
        if (animation == null)
            throw new InvalidOperationException(
                $"animation is null; Failed to create animation for the type of {saveInfo.Type}.");

        animation.SetId(saveInfo.Id);
        animation.SetNumber(saveInfo.Number);
        animation.SetAnimationType(saveInfo.Category);
        animation.SetTrigger(saveInfo.Trigger);
        animation.SetTriggerSource(saveInfo.TriggerSource);

        var owner = _element;
        // Expects Attached to have run first; the assert fires only in debug builds.
        Debug.Assert(owner != null);
        animation.Owner = owner;

        // The provider gets the animation only after its common fields and owner are set.
        InterfaceCreator.GetInterfaceInstance<ISaveInfoProvider>()
            .SetSaveInfo(animation, saveInfo);
        return animation;
    }
}
