using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Paint.Framework;

namespace Sytazo.EasiNote.Foundation.Models
{
    /// <summary>
    /// A button of the bar shown beside the selection: shown while <see cref="Predicate"/> holds for the selected
    /// elements, it calls <see cref="Click"/> with them.
    /// </summary>
    public class SelectorFrameBarItem
    {
        /// <summary>
        /// The button's image (an ImageSource, e.g. from Resource.Find).
        /// </summary>
        public object Icon { get; set; }

        /// <summary>
        /// A button that stays pressed until clicked again.
        /// </summary>
        public bool CanCheck { get; set; }

        public Func<IList<Element>, bool> Predicate { get; set; }

        public Action<SelectorFrameBarItemClickArgs> Click { get; set; }
    }

    public class SelectorFrameBarItemClickArgs : EventArgs
    {
        public SelectorFrameBarItemClickArgs(IList<Element> selectedElements)
        {
            SelectedElements = selectedElements;
        }

        public IList<Element> SelectedElements { get; }
    }

    public static class SelectedElementsExtensions
    {
        /// <summary>
        /// True when exactly one element is selected and it is a <typeparamref name="T"/>.
        /// </summary>
        public static bool IsOne<T>(this IEnumerable<Element> elements)
        {
            return elements != null && elements.Count() == 1 && elements.First() is T;
        }
    }
}
