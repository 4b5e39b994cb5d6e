using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using Sytazo.DordaVan.Explorer;
using Sytazo.EasiNote.Foundation.Attributes;
using Sytazo.EasiNote.Foundation.Interface;
using Sytazo.Paint.Features.Elements.Images;
using Sytazo.Paint.FlashPlayer;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Media;
using Sytazo.Windows;

namespace Sytazo.Start
{
    /// <summary>
    /// "Picture/media": a file of the program's media types (Sytazo.DordaVan's file filters) becomes Sytazo.Paint's element for it: an
    /// audio file an Audio, a Flash movie a Flash element, any other video a Video, an image a Picture.
    /// </summary>
    [UtilitiesExport(typeof(MediaUtilities), Type = UtilitiesType.Painting)]
    public class MediaUtilities : UtilitiesBase
    {
        protected override void OnStartUp()
        {
            var patterns = FileFilterExtension.MediaFilter.Patterns;
            var dialog = new OpenFileDialog
            {
                Filter = Lang.Get("Lang.EasiExplorer.Media") + "|" + string.Join(";", patterns.Select(pattern => "*" + pattern)),
            };
            if (dialog.ShowDialog(Application.Current.MainWindow) != true)
            {
                return;
            }
            var file = dialog.FileName;
            var extension = Path.GetExtension(file).ToLowerInvariant();
            Element element = FileFilterExtension.AudioFilter.Patterns.Contains(extension) ? new Audio(file)
                : extension == ".swf" ? new Flash(file)
                : FileFilterExtension.VideoFilter.Patterns.Contains(extension) ? new Video(file)
                : new Picture(file);
            BoardTools.Insert(element);
        }
    }
}
