/*
 * Shows a single-frame image through one FlexibleImage that is both the presenter and the source
 * of the natural size and viewbox; a source change only resets its file name instead of rebuilding
 * the presenter.
 */
using System.Windows;
using Sytazo.Windows.Media;

namespace Sytazo.Paint.Features.Elements.Images;

public sealed class BitmapAdapter : PictureAdapter
{
    protected override FrameworkElement CreatePresenterCore()
    {
        return new FlexibleImage
        {
            FileName = FileInfo!.FullName
        };
    }

    private FlexibleImage Host => (FlexibleImage)Presenter!;
    
    public override Size OriginalSize => Host.NaturalSize;

    protected internal override Rect Viewbox { get => Host.Viewbox; set => Host.Viewbox = value; }

    protected override void OnSourceChanged(string? oldValue, string? newValue)
    {
        Host.FileName = newValue;
    }

    protected internal override bool IsSingleFrameBitmap => true;
}
