/*
 * Pairs the elements of two slides and runs one bounds differ per pair, raising its own Completed
 * when the started differs report completion. GetDiffers builds the pairs lazily and caches them
 * in Differs until StopTransform clears the cache, so repeated starts reuse the same differ
 * objects. Pairing is greedy in slide A's element order: each A element takes the first unmatched
 * B element of the same type that is either a shape with the same ShapeType or a text element with
 * equal text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Paint.Shapes;
using Sytazo.Paint.Texts;
using Microsoft.Expression.Media.Effects;

namespace Sytazo.Paint.Effects.Shaders.Transition
{
    internal class SlideContentMapper
    {
        #region  Properties

        public Slide SlideA { get; }

        public Slide SlideB { get; }

        #endregion // Properties

        /// <summary>
        /// Occurs when an AnimationClock passes the value of its Completed property or
        /// is removed from an animated property by other means.
        /// </summary>
        public event EventHandler Completed;

        #region Member variables

        /// <summary>
        /// Cached pairs; null means they are rebuilt on the next GetDiffers call.
        /// </summary>
        private List<ElementPropertyDiffer> Differs { get; set; }

        /// <summary>
        /// Differs started in the current run that have not yet completed; when it becomes empty,
        /// the run is over.
        /// </summary>
        private readonly List<ElementPropertyDiffer> _runningDiffers = new List<ElementPropertyDiffer>();

        #endregion // Member variables

        public SlideContentMapper(Slide slideA, Slide slideB)
        {
            SlideA = slideA;
            SlideB = slideB;
        }

        public bool StartTransform(int delay, int duration)
        {
            _runningDiffers.Clear();

            var solution = GetDiffers();
            // No matched pairs: returns false and starts nothing.
            if (!solution.Any())
            {
                return false;
            }

            foreach (var differ in solution)
            {
                _runningDiffers.Add(differ);

                // Removing before adding keeps exactly one handler per differ when cached differs
                // are started again.
                differ.Completed -= Differ_OnCompleted;
                differ.Completed += Differ_OnCompleted;

                differ.StartTransform(delay, duration);
            }

            return true;
        }

        public void StopTransform()
        {
            // Stopped bounds differs raise no Completed, so the mapper's Completed does not fire
            // for a stopped run. Clearing Differs afterwards makes the next start pair the slides'
            // current elements again.
            foreach (var differ in GetDiffers())
            {
                differ.StopTransform();
                if (_runningDiffers.Contains(differ))
                {
                    _runningDiffers.Remove(differ);
                }
            }

            Differs = null;
        }

        private List<ElementPropertyDiffer> GetDiffers()
        {
            if (Differs != null)
            {
                return Differs;
            }

            Differs = new List<ElementPropertyDiffer>();

            // A missing slide gives an empty list that is still cached, so StartTransform returns
            // false.
            if (SlideA == null || SlideB == null)
            {
                return Differs;
            }

            var slideAElements = SlideA.Elements.ToList();
            var slideBElements = SlideB.Elements.ToList();
            foreach (var elementA in slideAElements)
            {
                // GetPropertyDiffer is used only as a match test here; its result is discarded and
                // a new ElementBoundsDiffer is added below.
                var elementB = slideBElements.FirstOrDefault(x => GetPropertyDiffer(elementA, x) != null);
                if (elementB != null)
                {
                    Differs.Add(new ElementBoundsDiffer(elementA, elementB));
                    // Removal keeps each B element in at most one pair; for example, if A has two
                    // rectangles and B has one, only the first A rectangle is paired.
                    slideBElements.Remove(elementB);
                }
            }

            return Differs;
        }

        #region Helper methods

        private static ElementPropertyDiffer GetPropertyDiffer(Element elementA, Element elementB)
        {
            if (elementA.GetType() != elementB.GetType())
            {
                return null;
            }

            var shapeA = elementA as ShapeElement;
            var shapeB = elementB as ShapeElement;
            if (shapeA != null && shapeB != null && shapeA.ShapeType == shapeB.ShapeType)
            {
                return new ElementBoundsDiffer(elementA, elementB);
            }

            var textA = elementA as TextElement;
            var textB = elementB as TextElement;
            if (textA != null && textB != null)
            {
                // If both editors are null, both sides are null and the texts count as equal.
                if (textA.TextEditor?.Text == textB.TextEditor?.Text)
                {
                    return new ElementBoundsDiffer(elementA, elementB);
                }
            }

            return null;
        }

        private void Differ_OnCompleted(object sender, EventArgs e)
        {
            var differ = sender as ElementPropertyDiffer;
            if (differ == null)
            {
                return;
            }

            if (_runningDiffers.Contains(differ))
            {
                _runningDiffers.Remove(differ);
            }

            // Fires after the last running differ finishes; a later report that arrives while the
            // list is already empty would fire it again.
            if (!_runningDiffers.Any())
            {
                OnCompleted();
            }
        }

        private void OnCompleted()
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }

        #endregion // Helper methods
    }
}
