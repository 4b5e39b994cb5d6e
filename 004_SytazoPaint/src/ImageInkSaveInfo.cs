using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint
{
    /// <summary>
    /// 图像笔迹保存信息
    /// </summary>
    [SaveInfoContract("ImageInk", Description = "图案笔")]
    public class ImageInkSaveInfo : ElementSaveInfo
    {
        /// <summary>
        /// 笔迹点集合
        /// </summary>
        [SaveInfoMember("Points", IsRequired = true)]
        public StylusPointArray Points { get; set; }

        /// <summary>
        /// 笔迹图片资源路径
        /// </summary>
        [SaveInfoMember("Source", IsRequired = true, Description = "笔迹图片资源路径")]
        public Uri Source { get; set; }

        /// <summary>
        /// 笔迹图片的缩放笔
        /// </summary>
        [SaveInfoMember("Scale", Description = "笔迹图片的缩放笔")]
        public double Scale { get; set; }
    }
}
