namespace Sytazo.Storage;

/// <summary>
/// 存储信息的基类。具体类型以 <see cref="SaveInfoContractAttribute"/> 命名，以 <see cref="SaveInfoMemberAttribute"/> 标注要储存的属性。
/// </summary>
public class SaveInfo
{
    private bool _isFallbackSaveInfo;

    /// <summary>
    /// 未声明为属性、但名称已注册的子存储信息（扩展）。
    /// </summary>
    public IList<SaveInfo> Extensions { get; set; } = new List<SaveInfo>();

    /// <summary>
    /// 无法识别的子节点，原样保留，再次保存时写回。
    /// </summary>
    public IList<StorableNode> UnknownProperties { get; set; } = new List<StorableNode>();

    /// <summary>
    /// 类型转换失败的属性节点。
    /// </summary>
    public IList<StorableNode> UnknownValues { get; set; } = new List<StorableNode>();

    /// <summary>
    /// 回退时记录的原始元数据（<see cref="MetadataSaveInfo"/>）。
    /// </summary>
    public object OriginMetadata { get; set; }

    /// <summary>
    /// 回退时，原始节点的名称、友好名称与类型。
    /// </summary>
    public string SaveInfoMetadataName { get; set; }

    public string SaveInfoMetadataFriendlyName { get; set; }

    public SaveInfoType SaveInfoMetadataType { get; set; }

    /// <summary>
    /// 是否为回退的存储信息：由解析器设置，或由元数据、契约的 IsFallbackElement 决定。
    /// </summary>
    public bool IsFallbackSaveInfo
    {
        get => _isFallbackSaveInfo || SaveInfoBaseExtensions.IsFallbackSaveInfo(this);
        set => _isFallbackSaveInfo = value;
    }
}
