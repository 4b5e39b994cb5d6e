namespace Sytazo.Storage
{
    /// <summary>
    /// Keys of the metadata file and its members. MetadataFileName must stay equal to the file name
    /// DocumentReader looks for, minus ".xml".
    /// </summary>
    internal class MetadataContext
    {
        /// <summary>
        /// Metadata文件名
        /// </summary>
        public const string MetadataFileName = "SaveInfoMetadataFile";
        /// <summary>
        /// Metadata节点名称
        /// </summary>
        public const string MetadataContract = "MetadataContract";

        /// <summary>
        /// SaveInfo构造名称
        /// </summary>
        public const string SaveInfoName = "SaveInfoName";

        /// <summary>
        /// SaveInfo友好名称
        /// </summary>
        public const string SaveInfoFriendlyName = "SaveInfoFriendlyName";

        /// <summary>
        /// SaveInfo类型
        /// </summary>
        public const string SaveInfoType = "SaveInfoType";

        /// <summary>
        /// Fallback时回到的SaveInfo
        /// </summary>
        public const string FallbackSaveInfo = "FallbackSaveInfo";
    }
}
