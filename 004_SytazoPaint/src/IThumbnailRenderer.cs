/*
 * Draws an object's thumbnail content into a supplied drawing context.
 */
using System.Windows.Media;

namespace Sytazo.Paint
{
    public interface IThumbnailRenderer
    {
        void OnThumbnailRender(DrawingContext dc);
    }
}
