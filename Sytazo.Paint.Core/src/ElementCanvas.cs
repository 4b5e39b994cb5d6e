using System.Windows.Controls;
using System.Windows.Media;

namespace Sytazo.Paint {
    public class ElementCanvas : InkCanvas {
        /// <summary>
        /// Gets the interene wrapper around <see cref="UIElementCollection"/>.
        /// </summary>
        internal ElementCollection ElementCollection { get; private set; }

        /// <summary>
        /// Initializes a new instance of <see cref="ElementCanvas"/>.
        /// </summary>
        public ElementCanvas() {
            // The wrapper writes through to Children, so elements should be added through
            // ElementCollection to keep both lists aligned.
            ElementCollection = new ElementCollection(Children);
            Background = Brushes.Transparent;
            // Ink editing is off; input is routed through the board's modes instead.
            EditingMode = InkCanvasEditingMode.None;
            ClipToBounds = false;
            UseCustomCursor = true;
            Focusable = false;
        }
    }
}
