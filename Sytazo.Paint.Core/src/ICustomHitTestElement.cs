/*
 * Supplies custom hit-test points as SlidePoints relative to a given UIElement.
 */
using System.Collections.Generic;

using System.Windows;

namespace Sytazo.Paint
{
    public interface ICustomHitTestElement
    {
        IEnumerable<SlidePoint> GetCustomizedHitTestPoints(UIElement relativeTo);
    }
}
