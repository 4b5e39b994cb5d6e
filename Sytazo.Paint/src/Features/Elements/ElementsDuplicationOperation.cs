/*
 * Makes a duplication of elements undoable: redo adds the copies in Target to the slide, and undo
 * removes them. For each source/copy pair in Animations, the animations are moved from one element
 * to the other, with each animation's Owner rewritten. The clone flag is switched on for the
 * element that receives the animations and off for the other. The level moves recorded with the
 * duplication are redone after the copies are added, and on undo they are undone before anything
 * else.
 */
using System.Collections.Generic;
using System.Windows;
using Sytazo.Linq;
using Sytazo.Paint.Features.Actions;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;
using Sytazo.Paint.Framework.Level;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Features.Elements
{
    public class ElementsDuplicationOperation : ElementOperationBase
    {
        private readonly LevelMoveResultCollection levelMoveResultCollection;

        public LevelMoveResultCollection LevelMoveResultCollection => levelMoveResultCollection;

        public ElementsDuplicationOperation(
            Slide slide,
            IList<Element> source,
            IList<Element> target,
            IList<(Element source, Element target)> animations,
            LevelMoveResultCollection levelMoveResultCollection) : base(slide.Id)
        {
            this.levelMoveResultCollection = levelMoveResultCollection;
            // Copies the lists, so later changes to the caller's lists do not change what is
            // replayed.
            Source = new List<Element>(source);
            Target = new List<Element>(target);
            Animations = new List<(Element source, Element target)>(animations);
        }

        /// <summary>
        /// May be null, and then animations stay where they are and only the clone flags change.
        /// </summary>
        private readonly IElementAnimationProvider animationProvider =
            InterfaceCreator.GetInterfaceInstance<IElementAnimationProvider>();

        protected IList<Element> Source { get; set; }

        protected IList<Element> Target { get; set; }

        protected IList<(Element source, Element target)> Animations { get; set; }

        protected override void OnRedo()
        {
            this.Animations.ForEach(pair =>
            {
                var (oldElement, newElement) = pair;
                if (this.animationProvider != null)
                {
                    var animations = this.animationProvider!.GetAnimations(oldElement);
                    foreach(var animation in animations)
                    {
                        animation.Owner = newElement;
                    }

                    this.animationProvider!.AddAnimations(newElement, animations);
                    // After the animations are handed to the new element, the list returned for
                    // the old element is cleared.
                    this.animationProvider!.GetAnimations(oldElement).Clear();
                }

                newElement.SetCanClone(true);
                oldElement.SetCanClone(false);
            });
            // Copies are added only after the animations have moved, and the level moves run only
            // once the copies are on the slide.
            GetSlide().Add(this.Target);

            LevelMoveResultCollection.Redo();
        }

        protected override void OnUndo()
        {
            var slide = GetSlide();
            // Undoes the level moves first, which reverses the order used by redo, while the
            // copies are still on the slide.
            LevelMoveResultCollection.Undo();
            this.Animations.ForEach(pair =>
            {
                var (oldElement, newElement) = pair;
                if (this.animationProvider != null)
                {
                    var animations = this.animationProvider!.GetAnimations(newElement);
                    foreach (var animation in animations)
                    {
                        animation.Owner = oldElement;
                    }

                    this.animationProvider!.AddAnimations(oldElement, animations);
                    this.animationProvider!.GetAnimations(newElement).Clear();
                }

                oldElement.SetCanClone(true);
                newElement.SetCanClone(false);

            });
            // Tries to clear the selection before the copies leave the slide.
            slide.TryUnselect();
            slide.Remove(this.Target);
        }
    }
}
