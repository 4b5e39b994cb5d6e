namespace Sytazo.Storage.AdvancedSaveInfos
{
  /// <summary>
  /// Wraps a single storable or list item so it can go through the SaveInfo pipeline; its names
  /// must match those used by ListNodeParser.
  /// </summary>
  [SaveInfoContract(PackageSaveInfoName)]
  public sealed class ItemSaveInfo : SaveInfo
  {
    /// <summary>
    ///   存储解析包的名称
    /// </summary>
    public const string PackageSaveInfoName = "StorableTypeItem";
    /// <summary>
    ///   存储类型名称
    /// </summary>
    public const string PropertyItemName = "Item";

    /// <summary>
    /// 存储专用类型
    /// </summary>
    [SaveInfoMember(PropertyItemName)] public object Item { get; set; }
  }
}
