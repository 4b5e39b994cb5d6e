/*
 * Describes a saved remark as a record of its ID, title, content and whether its content is
 * expanded. Each value is stored under the name given in its attribute.
 */
using Sytazo.Storage;

namespace Sytazo.Paint.Remark
{
    /// <summary>
    /// 备注
    /// </summary>
    [SaveInfoContract("Remark", Description = "备注")]
    public class RemarkSaveInfo : SaveInfo
    {
        [SaveInfoMember("Id", Description = "备注ID")]
        public string Id { get; set; }

        [SaveInfoMember("Title", Description = "标题")]
        public string Title { get; set; }

        [SaveInfoMember("Content", Description = "内容")]
        public string Content { get; set; }

        /// <summary>
        /// 备注内容是否展开
        /// </summary>
        [SaveInfoMember("IsShowed", Description = "是否展开")]
        public bool IsShowed { get; set; }
    }
}
