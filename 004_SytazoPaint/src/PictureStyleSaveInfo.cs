/*
 * Saved frame style for a picture, a single PictureStyleType value held in PictureSaveInfo.Style.
 */
using Sytazo.Paint.Images;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint
{
    [SaveInfoContract("PictureStyle", Description = "图片样式")]
    public class PictureStyleSaveInfo : SaveInfo
    {
        [SaveInfoMember("StyleType", Description = "相框类型")]
        public PictureStyleType PictureStyleType { get; set; }
    }
}
