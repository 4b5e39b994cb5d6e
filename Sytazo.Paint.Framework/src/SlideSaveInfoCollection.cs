using System.Collections.Generic;
using Sytazo.Storage;

namespace  Sytazo.Paint.Framework
{
    /// <summary>
    /// 定义页面存储信息集合。
    /// </summary>
    [SaveInfoContract("SlideCollection", Description = "页面存储集合")]
    public class SlideSaveInfoCollection : SaveInfo
    {
        /// <summary>
        /// 获取或设置 Slide 存储集合。
        /// </summary>
        [SaveInfoMember("Slides", Description = "页面存储集合")]
        public IList<SlideSaveInfo> Slides { get; set; }
    }
}
