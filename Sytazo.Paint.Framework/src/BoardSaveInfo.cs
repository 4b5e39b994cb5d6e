using System.Collections.Generic;
using Sytazo.Storage;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 画板保存信息。
    /// </summary>
    [SaveInfoContract("Board")]
    public class BoardSaveInfo : SaveInfo
    {
        /// <summary>
        /// 获取或设置画板宽度。
        /// </summary>
        [SaveInfoMember("SlideWidth", IsRequired = false, Description = "画板宽度")]
        public double SlideWidth { get; set; }

        /// <summary>
        /// 获取或设置画板高度。
        /// </summary>
        [SaveInfoMember("SlideHeight", IsRequired = false, Description = "画板高度")]
        public double SlideHeight { get; set; }

        /// <summary>
        /// 获取或设置 页面 Id 集合。
        /// </summary>
        [SaveInfoMember("Slides", IsRequired = true, Description = "页面Id集合")]
        public IList<string> SlideIds { get; set; }
    }
}
