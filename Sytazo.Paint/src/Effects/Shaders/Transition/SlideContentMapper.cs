/*
 * Pairs elements of one slide with matching elements of another and runs an ElementBoundsDiffer
 * for each pair. It raises its own Completed once every started differ has finished. GetDiffers
 * builds and caches the pairs. StartTransform tracks the pairs in _diffListAB, subscribes to each
 * one and starts them. Differ_OnCompleted removes each finished differ and signals when none are
 * left. StopTransform stops them, drops the cache and does not raise Completed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Sytazo.Paint.Features.Elements.Shapes;
using Sytazo.Paint.Features.Elements.Texts;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Effects.Shaders.Transition
{
    internal class SlideContentMapper
    {
        #region Fields

        private readonly Slide _slideA;
        private readonly Slide _slideB;
        private EventHandler _completed;
        /// <summary>
        /// Differs still running in the current transition. When it becomes empty, Completed is
        /// raised.
        /// </summary>
        private readonly List<ElementPropertyDiffer> _diffListAB = new List<ElementPropertyDiffer>();

        #endregion Fields

        #region Properties

        public Slide SlideA { get { return _slideA; } }

        public Slide SlideB { get { return _slideB; } }

        public event EventHandler Completed
        {
            add
            {
                EventHandler original;
                EventHandler modified;
                do
                {
                    original = this._completed;
                    modified = (EventHandler)Delegate.Combine(original, value);
                }
                while (original != Interlocked.CompareExchange(ref _completed, modified, original));
            }
            remove
            {
                EventHandler original;
                EventHandler modified;
                do
                {
                    original = this._completed;
                    modified = (EventHandler)Delegate.Remove(original, value);
                }
                while (original != Interlocked.CompareExchange(ref _completed, modified, original));
            }
        }

        #endregion Properties

        #region Constructors

        public SlideContentMapper(Slide slideA, Slide slideB)
        {
            _slideA = slideA;
            _slideB = slideB;
        }

        #endregion Constructors

        #region Functions

        /// <summary>
        /// Returns false without raising Completed when no pairs exist, including when either slide
        /// is null.
        /// </summary>
        public bool StartTransform(int delay, int duration)
        {
            _diffListAB.Clear();
            var differs = GetDiffers();
            if (!differs.Any())
                return false;
            // All differs are added to the list before any starts. A differ whose elements already
            // match completes synchronously, and an earlier start would empty the list and signal
            // completion early.
            foreach (ElementPropertyDiffer differ in differs)
            {
                _diffListAB.Add(differ);
                // Cached differs are reused across starts, so removing first keeps exactly one
                // subscription per differ.
                differ.Completed -= Differ_OnCompleted;// because of ordering, so must remove it
                differ.Completed += Differ_OnCompleted;
            }
            // If every pair already matches, Completed fires during this call, before it returns
            // true.
            differs.ForEach(differ => differ.StartTransform(delay, duration));
            return true;
        }

        /// <summary>
        /// Stopped differs leave the tracking list without triggering Completed. Clearing the cache
        /// makes the next start re-pair the slides' current elements.
        /// </summary>
        public void StopTransform()
        {
            foreach (var differ in GetDiffers())
            {
                differ.StopTransform();
                if (_diffListAB.Contains(differ)) 
                    _diffListAB.Remove(differ);
            }
            Differs = null;

        }

        /// <summary>
        /// Matching is greedy in A's order: each A element takes the first remaining B element that
        /// passes GetPropertyDiffer. That B element is then removed, so it pairs at most once.
        /// Example: A [rect1, text "Hi"] and B [text "Hi", rect2, rect3] give rect1→rect2 and
        /// text→text, and rect3 stays unmatched.
        /// </summary>
        private List<ElementPropertyDiffer> GetDiffers()
        {
            if (null != Differs)
                return Differs;

            Differs = new List<ElementPropertyDiffer>();
            if (null == SlideA || null == SlideB)
                return Differs;
            var A = SlideA.Elements.ToList();
            var B = SlideB.Elements.ToList();

            foreach (var elementA in A)
            {
                // found match element
                Element elementB = B.FirstOrDefault(x => null != GetPropertyDiffer(elementA, x));
                if (null != elementB)
                {
                    // The differ returned by GetPropertyDiffer serves only as a match test. A new
                    // ElementBoundsDiffer is built for the pair.
                    Differs.Add(new ElementBoundsDiffer(elementA, elementB));
                    // Test:  To avoid multiple find for duplicate value, so remove it!
                    B.Remove(elementB);
                }
            }

            return Differs;
        }

        /// <summary>
        /// Elements match when their exact types are equal and they are either shapes of the same
        /// ShapeType or texts with equal text. Any other element type never matches.
        /// </summary>
        private static ElementPropertyDiffer GetPropertyDiffer(Element elementA, Element elementB)
        {
            if (elementA.GetType() != elementB.GetType())
                return null;

            if (elementA is ShapeElement shapeA && elementB is ShapeElement shapeB)
            {
                if (shapeA.ShapeType == shapeB.ShapeType)
                {
                    return new ElementBoundsDiffer(elementA, elementB);
                }
            }

            if (elementA is TextElement textA && elementB is TextElement textB)
            {
                // With the null-conditional, two text elements that both lack a TextEditor compare
                // null to null and match.
                if (textA.TextEditor?.Text == textB.TextEditor?.Text)
                {
                    return new ElementBoundsDiffer(elementA, elementB);
                }
            }

            return null;
        }

        #region Event Handler

        /// <summary>
        /// Differs that are not tracked are ignored when removing, but an empty list still raises
        /// Completed again.
        /// </summary>
        private void Differ_OnCompleted(object sender, EventArgs e)
        {
            if (sender is not ElementPropertyDiffer differ)
                return;
            // always need remove before trytoend;
            if (_diffListAB.Contains(differ)) 
                _diffListAB.Remove(differ);

            if (!_diffListAB.Any())
                OnCompleted();
        }

        #endregion Event Handler

        private void OnCompleted()
        {
            var handler = _completed;
            if (null != handler)
                handler(this, EventArgs.Empty);
        }

        #endregion Functions

        /// <summary>
        /// Null means the pairs need rebuilding. GetDiffers fills it and StopTransform resets it.
        /// </summary>
        private List<ElementPropertyDiffer> Differs { get; set; } = null;
    }
}
