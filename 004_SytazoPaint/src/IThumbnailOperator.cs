/*
 * Creates a thumbnail bitmap and, on request, returns an updated one.
 */
using System.Windows.Media.Imaging;

namespace Sytazo.Paint
{
    public interface IThumbnailOperator
    {
        BitmapSource Create();
        BitmapSource Update();
    }
}
