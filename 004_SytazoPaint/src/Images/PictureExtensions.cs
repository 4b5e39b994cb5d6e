/*
 * FileName is read before Source is assigned and written back afterwards, so the earlier name
 * survives the change of source.
 */
using System;

namespace Sytazo.Paint.Images
{
    public static class PictureExtensions
    {
        /// <summary>
        /// 设置图片的源地址，同时保持文件名不变。
        /// </summary>
        public static void SetSourceKeepingName(this Picture picture, string source)
        {
            // new Uri(string) throws UriFormatException for a relative path.
            picture.SetSourceKeepingName(new Uri(source));
        }

        public static void SetSourceKeepingName(this Picture picture, Uri source)
        {
            var name = picture.FileName;
            picture.Source = source;
            picture.FileName = name;
        }
    }
}
