namespace Sytazo.Storage
{
    /// <summary>
    /// Tracks resource references by id and maps them to absolute and package paths.
    /// </summary>
    public interface IReferenceManager
    {
        /// <summary>
        /// 设置了各种资源的引用信息
        /// </summary>
        IList<ReferenceInfo> References { get; }

        /// <summary>
        /// 添加Local文件
        /// </summary>
        /// <param name="absolutePath"></param>
        /// <returns></returns>
        string Add(string absolutePath);

        string AddReference(string referenceId);
        /// <summary>
        /// Returns false when the id is unknown.
        /// </summary>
        bool TryGet(string referenceId, out string absolutePath);
        void Clear();
        void Reset();

        string FilePath { get; }
        string TargetPath { get; }

        /// <summary>
        /// 加载 Id 引用
        /// </summary>
        /// <param name="references"></param>
        void Load(IList<ReferenceInfo> references);

        /// <summary>
        /// 通常是根据hash值返回相对路径
        /// </summary>
        /// <param name="referenceId"></param>
        /// <returns></returns>
        string GetRelativePath(string referenceId);
    }
}
