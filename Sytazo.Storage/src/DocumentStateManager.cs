namespace Sytazo.Storage;

/// <summary>
/// 当前文档状态管理器
/// </summary>
/// <typeparam name="TModel"></typeparam>
public class DocumentStateManager<TModel> where TModel : CompoundDocumentStorageModel
{
    internal CompoundDocument CurrentBaseDocument { get; set; }

    /// <summary>
    /// 用于判断是否被修改过
    /// </summary>
    internal TModel BaseModel { get; set; }

    /// <summary>
    /// 更新基础模型数据
    /// </summary>
    /// <param name="model"></param>
    public void UpdateBaseModel(TModel model)
    {
        // Stores the given instance as is; nothing here copies it.
        BaseModel = model;
    }
}
