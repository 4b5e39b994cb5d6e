using System.Collections.Generic;

namespace Sytazo.Paint.Framework.SelectionBoxs
{
    /// <summary>
    /// Visual box around one or more selected elements.
    /// </summary>
    public interface ISelectionBox
    {
        /// <summary>
        /// Elements the box encloses; replacing the list changes what it tracks.
        /// </summary>
        IList<Element> SelectedElements { get; set; }

        /// <summary>
        /// Opacity of the box, lowered to hide it while its elements are transformed.
        /// </summary>
        double Opacity { get; set; }
    }
}
