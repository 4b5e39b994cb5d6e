/*
 * Keeps an element's animations and carries them through attaching, cloning, saving and loading.
 * Attached gives each animation the element as its owner and remembers the element, so animations
 * rebuilt later by SetSaveInfo get the same owner. OnCloned gives each animation a fresh id, so a
 * copy does not share ids with its source. GetSaveInfo writes one entry per non-null animation
 * with its id, number, category and trigger, and SetSaveInfo merges such entries back into the
 * collection by id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Sytazo.Storage;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// 元素的动画附加项。
    /// </summary>
    public class ElementAnimationExtension : IExtension<Element>, IExtensionCloneable, IExtensionSavable<ElementSaveInfo>
    {
        /// <summary>
        /// Set only by Attached, so animations created by SetSaveInfo before attachment get a null
        /// owner.
        /// </summary>
        private Element _ownerElement;

        #region Properties
        /// <summary>
        /// Gets all the animations on this extension.
        /// </summary>
        /// <value>
        /// All the animations on the extension.
        /// </value>
        public ObservableCollection<IAnimation> Animations { get; private set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ElementAnimationExtension"/> class.
        /// </summary>
        public ElementAnimationExtension()
        {
            this.Animations = new ObservableCollection<IAnimation>();
        }
        #endregion

        #region Methods
        #region IExtension<Element> Members
        /// <summary>
        /// See also <see cref="IExtension{T}"/>.
        /// </summary>
        /// <param name="owner"></param>
        public void Attached(Element owner)
        {
            foreach (var animation in this.Animations.Where(animation => animation != null))
            {
                animation.Owner = owner;
            }

            this._ownerElement = owner;
        }

        /// <summary>
        /// See also <see cref="IExtension{T}"/>.
        /// </summary>
        /// <param name="owner"></param>
        public void Detached(Element owner)
        {
        }
        #endregion

        #region IExtensionCloneable 成员

        /// <summary>
        /// See also <see cref="IExtensionCloneable"/>.
        /// </summary>
        /// <param name="seed"></param>
        public void OnCloned(int seed)
        {
            foreach (var animation in this.Animations.Where(animation => animation != null))
            {
                animation.SetNewId();
            }
        }

        #endregion
        #region IExtensionSavale 成员

        /// <summary>
        /// See also <see cref="IExtensionSavable{T}"/>.
        /// </summary>
        /// <param name="saveInfo"></param>
        public void GetSaveInfo(ref ElementSaveInfo saveInfo)
        {
            // Replaces any list already on the save info instead of appending to it.
            saveInfo.Animations = new List<AnimationSaveInfo>();

            foreach (var animation in this.Animations.Where(animation => animation != null))
                saveInfo.Animations.Add(GetSaveInfo(animation));
        }

        /// <summary>
        /// See also <see cref="IExtensionSavable{T}"/>.
        /// </summary>
        /// <param name="saveInfo"></param>
        public void SetSaveInfo(ElementSaveInfo saveInfo)
        {
            var infos = saveInfo.Animations;

            // A null list empties the whole collection; an empty list instead skips the loop
            // below, and the removal step then drops every non-null animation while null entries
            // stay.
            if (infos == null)
            {
                this.Animations.Clear();
                return;
            }

            foreach (var info in infos)
            {
                // An entry that fails to build is skipped so the rest still load; an existing
                // animation with that entry's id stays, because the removal step checks ids
                // against all entries.
                try
                {
                    var newAnimation = this.CreateAnimation(info);

                    if (newAnimation != null)
                    {
                        // A match by id is replaced at its own index, keeping order: with [A(id1),
                        // B(id2)] and entries id2, id3, the result is [A, B'] then [A, B', C], and
                        // finally [B', C] once A is removed.
                        var oldAnimation = this.Animations.FirstOrDefault(x => x != null && x.GetId() == newAnimation.GetId());
                        if (oldAnimation != null)
                            this.Animations[this.Animations.IndexOf(oldAnimation)] = newAnimation;
                        else
                            this.Animations.Add(newAnimation);
                    }
                }
                catch (Exception)
                {
                }
            }

            // ToArray takes a snapshot so items can be removed from the collection while looping.
            foreach (var animation in this.Animations.ToArray().Where(x => x != null && infos.All(y => y.Id != x.GetId())))
            {
                this.Animations.Remove(animation);
            }
        }

        #endregion

        private static AnimationSaveInfo GetSaveInfo(IAnimation animation)
        {
            var saveInfo = animation.GetSaveInfo();

            saveInfo.Type = SaveInfoProvider.GetAnimationTypeKey(animation);
            saveInfo.Id = animation.GetId();
            saveInfo.Number = animation.GetNumber();
            saveInfo.Category = animation.GetAnimationType();
            saveInfo.Trigger = animation.GetTrigger();
            saveInfo.TriggerSource = animation.GetTriggerSource();

            return saveInfo;
        }

        private IAnimation CreateAnimation(AnimationSaveInfo saveInfo)
        {
            var animation = SaveInfoProvider.CreateAnimation(saveInfo);

            // Caught by SetSaveInfo, which then skips this entry.
            if (animation == null)
                throw new NullReferenceException(string.Format("Failed to create aniamtion for the type of {0}.", saveInfo.Type));

            // The Id setter throws ArgumentException on a null or empty id.
            animation.SetId(saveInfo.Id);
            animation.SetNumber(saveInfo.Number);
            animation.SetAnimationType(saveInfo.Category);
            // SetTrigger resets the trigger source to empty, so the source must be set after it
            // and not before.
            animation.SetTrigger(saveInfo.Trigger);
            animation.SetTriggerSource(saveInfo.TriggerSource);

            animation.Owner = this._ownerElement;

            // Type-specific data is applied last, after the shared info and owner.
            SaveInfoProvider.SetSaveInfo(animation, saveInfo);

            return animation;
        }
        #endregion
    }
}
