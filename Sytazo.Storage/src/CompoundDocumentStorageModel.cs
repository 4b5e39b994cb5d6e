/*
 * The root storage model of a compound document: Document is stored under the save info's
 * RelativeFileName, and Thumbnail is stored as a thumbnail file. The constructor supplies an empty
 * save info, so Document starts non-null.
 */
namespace Sytazo.Storage
{
    /// <summary>
    /// 描述存储类复合文件的元数据
    /// </summary>
    public class CompoundDocumentStorageModel : StorageModel
    {
        /// <summary>
        /// 用户文档信息
        /// </summary>
        [StorageInfoMember(Name = CompoundDocumentSaveInfo.RelativeFileName)]
        public CompoundDocumentSaveInfo Document { get; internal set; }

        /// <summary>
        /// 用户文档修饰文件。使用该方式存储的文件名称随文档类型而变化，
        /// 目前设计的配置中，所有内容都会合并到主内容文件中，用该字段描述的文件，
        /// 无论是否合并，都会存储在指定的路径下。
        /// </summary>
        [StorageInfoMember(Name = "thumbnail.png",
            Type = StorageFileType.Thumbnail)]
        public string Thumbnail { get; set; }

        public CompoundDocumentStorageModel()
        {
            Document = new CompoundDocumentSaveInfo();
        }

    }
}
