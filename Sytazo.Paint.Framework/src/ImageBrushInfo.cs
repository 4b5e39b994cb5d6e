/*
 * Wraps an image location as a slide background. A file name is turned into a Uri that may be
 * relative or absolute, and a null name or Uri throws ArgumentNullException.
 */
using System;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Framework
{
    public sealed class ImageBrushInfo : ISlideBackgroundInfo
    {
        private readonly Uri imageUri;

        public ImageBrushInfo(string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException(nameof(fileName));
            }

            // RelativeOrAbsolute lets a bare relative name such as a file name pass without
            // requiring a scheme.
            this.imageUri = new Uri(fileName, UriKind.RelativeOrAbsolute);
        }

        public ImageBrushInfo(Uri uri)
        {
            this.imageUri = uri ?? throw new ArgumentNullException(nameof(uri));
        }

        public Uri ImageUri
        {
            get { return this.imageUri; }
        }
    }
}
