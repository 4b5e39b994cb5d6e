namespace Sytazo.Storage.AdvancedSaveInfos
{
    /// <summary>
    /// 高级存储信息
    /// 注意：所有继承 <see cref="AdvancedSaveInfo"/> 的类型在反序列化时不得抛出未处理的异常。
    /// 需要对 <see cref="AdvancedSaveInfo.Metadata"/> 和其他成员均进行谨慎的处理。
    /// </summary>
    public abstract class AdvancedSaveInfo : SaveInfo
    {
        internal const string ContractName = "SaveInfoMetadata";

        /// <summary>
        /// Nodes under this contract name carry the fallback, importance and node name settings
        /// read by AdvancedSaveInfoHelper.
        /// </summary>
        [SaveInfoMember(ContractName)] public AdvancedSaveInfoMetadata Metadata { get; set; } = default!;
    }
}
