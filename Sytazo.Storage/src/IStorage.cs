namespace Sytazo.Storage
{
    /// <summary>
    /// 存储模型
    /// </summary>
    /// <typeparam name="TModel">数据模型，包含后缀名和版本号等的数据类型</typeparam>
    /// <typeparam name="TTarget">指向数据的句柄类型，一般是文件名</typeparam>
    public interface IStorage<TModel, in TTarget> where TModel : StorageModel
    {
        /// <summary>
        /// Shows whether the current model has been saved.
        /// </summary>
        bool Saved { get; }

        /// <summary>
        /// 读取存储数据到数据模型
        /// </summary>
        /// <param name="target">数据句柄</param>
        /// <returns>数据模型</returns>
        TModel Open(TTarget target);

        /// <summary>
        /// 将数据模型数据写入存储
        /// </summary>
        /// <param name="model">数据模型</param>
        /// <param name="target">数据句柄</param>
        void SaveAs(TModel model, TTarget target);

        /// <summary>
        /// 将数据模型数据写入存储，句柄使用模型读取时的句柄
        /// </summary>
        /// <param name="model">数据模型</param>
        void Save(TModel model);

        /// <summary>
        /// 重置为初始模型
        /// </summary>
        void New();
    }
}
