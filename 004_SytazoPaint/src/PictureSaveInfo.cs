/*
 * Saved picture element: its source location and name, opacity, image adjustments, displayed
 * region and frame style.
 */
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint
{
    [SaveInfoContract("Picture", Description = "图片")]
    public class PictureSaveInfo : ElementSaveInfo
    {
        [SaveInfoMember("Source", IsRequired = true, Description = "路径")]
        public Uri Source { get; set; }

        [SaveInfoMember("PictureName", Description = "名称", DefaultValue = "")] 
        public string PictureName { get; set; }

        /// <summary>
        /// Alpha defaults to 1 when absent, while Bright, Contrast and Saturation each default to
        /// 0.5.
        /// </summary>
        [SaveInfoMember("Alpha", Description = "不透明度", DefaultValue = 1)]
        public double Alpha { get; set; }

        [SaveInfoMember("Bright", IsRuntime = true, Description = "亮度", DefaultValue = 0.5)]
        public double Bright { get; set; }

        [SaveInfoMember("Contrast", IsRuntime = true, Description = "对比度", DefaultValue = 0.5)]
        public double Contrast { get; set; }

        [SaveInfoMember("Saturation", IsRuntime = true, Description = "亮度", DefaultValue = 0.5)]
        public double Saturation { get; set; }

        /// <summary>
        /// Stored under the name DisplayRegion, so renaming the property leaves the saved name
        /// unchanged.
        /// </summary>
        [SaveInfoMember("DisplayRegion", Description = "显示区域")]
        public Region ViewBoxRect { get; set; }
     
        [SaveInfoMember("Style", Description = "样式")]
        public PictureStyleSaveInfo Style { get; set; }
    }
}
