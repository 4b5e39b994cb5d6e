/*
 * Computes an element's transformed corners as ElementCorners relative to a Visual.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint
{
    public interface IElementCornersHelper
    {
        ElementCorners GetTransformedCorners(IElement element, Visual relativeTo);
    }
}
