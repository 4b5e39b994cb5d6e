/*
 * Extends thumbnail rendering with an update pass that draws into a context.
 */
using System.Windows.Media;

namespace Sytazo.Paint
{
    public interface IAdvancedThumbnailRenderer : IThumbnailRenderer
    {
        void OnThumbnailUpdate(DrawingContext dc);
    }
}
