/*
 * Holds the document currently being saved and forwards reads and writes of the base document and
 * base model to a DocumentStateManager. Every member tolerates a null manager: BaseDocument and
 * GetBaseModel return null, and UpdateBaseDocument does nothing. Set CurrentDocument before
 * calling UpdateBaseDocument, because that call copies whatever CurrentDocument holds at that
 * moment, including null.
 */
namespace Sytazo.Storage
{
    /// <summary>
    /// 用于获取当前保存的文档状态 <seealso cref="DocumentStateManager{TModel}"/>
    /// </summary>
    /// <typeparam name="TModel"></typeparam>
    internal class DocumentStateProvider<TModel> where TModel : CompoundDocumentStorageModel
    {
        /// <summary>
        /// May be null; all members below check for that before using it.
        /// </summary>
        public DocumentStateManager<TModel> DocumentStateManager { get; }

        /// <summary>
        /// 当前正在操作的文档
        /// </summary>
        public CompoundDocument CurrentDocument { get; set; }

        /// <summary>
        /// 对应备份的文档
        /// </summary>
        public CompoundDocument BaseDocument => DocumentStateManager?.CurrentBaseDocument;

        public DocumentStateProvider(DocumentStateManager<TModel> manager)
        {
            this.DocumentStateManager = manager;
        }

        /// <summary>
        /// 将当前文档设置为基准文档
        /// </summary>
        public void UpdateBaseDocument()
        {
            if (DocumentStateManager != null)
            {
                // 更新状态管理器里的基准版本document（状态不一定为Saved）
                DocumentStateManager.CurrentBaseDocument = CurrentDocument;
            }
        }

        /// <summary>
        /// Returns null when there is no manager.
        /// </summary>
        public TModel GetBaseModel()
        {
            return DocumentStateManager?.BaseModel;
        }
    }
}
