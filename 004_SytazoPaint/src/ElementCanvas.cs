/*
 * A transparent, unclipped, non-focusable Canvas whose Children are filled through
 * ElementCollection; a Transparent background, unlike a null one, makes empty areas hit-testable.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace Sytazo.Paint
{
    internal class ElementCanvas : Canvas
    {
        internal ElementCollection ElementCollection { get; private set; }

        public ElementCanvas() {
            ElementCollection = new ElementCollection(Children);
            Background = Brushes.Transparent;
            ClipToBounds = false;
            Focusable = false;
        }
    }
}
