/*
 * Shows an SVG file as a WPF Image. The presenter is an Image, and each load reads the file with
 * SharpVectors into a Drawing, records the drawing's bounds size as OriginalSize and sets a
 * DrawingImage as the source. The file is loaded once on initialization from FileInfo and again
 * each time the source path changes.
 */
using System.Collections.Immutable;
using System.IO;
using System.Security.RightsManagement;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sytazo.Paint.Features.Elements.Images;
using Sytazo.Paint.Framework;
using SharpVectors.Converters;
using SharpVectors.Renderers.Wpf;

namespace Sytazo.Paint.Images
{
    public sealed class VectogramAdapter : PictureAdapter
    {
        private FileSvgReader _svgReader;
        private Size _originalSize;

        protected override FrameworkElement CreatePresenterCore()
        {
            // LoadSvgImage casts Presenter to Image, so this must keep returning an Image.
            return new Image();
        }

        protected override void OnInitialized()
        {
            LoadSvgImage(this.FileInfo.FullName);
        }

        public override Size OriginalSize => _originalSize;

        private void LoadSvgImage(string fileName)
        {
            WpfDrawingSettings wpfDrawingSettings = new WpfDrawingSettings();
            // The drawing settings use their own neutral culture instead of the default one.
            wpfDrawingSettings.CultureInfo = wpfDrawingSettings.NeutralCultureInfo;

            // A new reader is created on every load and replaces the previous one.
            _svgReader = new FileSvgReader(wpfDrawingSettings, false);

            var Drawing = _svgReader.Read(fileName);

            var Presenter = (Image) this.Presenter;
            // OriginalSize is the size of the drawing's bounds.
            var originalSize = Drawing.Bounds.Size;
            this._originalSize = originalSize;
            Presenter.Source = new DrawingImage(Drawing);
        }

        protected override void OnSourceChanged(string oldValue, string newValue)
        {
            LoadSvgImage(newValue);
        }
    }
}
