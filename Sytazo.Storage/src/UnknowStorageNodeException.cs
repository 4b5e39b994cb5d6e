/*
 * Holds the storage node type name that could not be recognised, plus the expected Type when it is
 * known. Message shows just the name when Type is null or its Name equals TypeName; otherwise it
 * adds the Type's name in full-width parentheses.
 */
namespace Sytazo.Storage.Exception_;

/// <summary>
/// 未知的存储节点。拼写有误的旧名称，请使用 <see cref="UnknownStorageNodeException"/>，它派生自本类型。
/// </summary>
[Obsolete("拼写错误，请使用 " + nameof(UnknownStorageNodeException) + "。")]
public class UnknowStorageNodeException : StorageNodeException
{
    /// <summary>
    /// A null type passes a null TypeName, so Message shows only the prefix.
    /// </summary>
    public UnknowStorageNodeException(Type type) : this(type, type?.Name)
    {
    }

    public UnknowStorageNodeException(string typeName) : this(null, typeName)
    {
    }

    public UnknowStorageNodeException(Type type, string typeName)
    {
        Type = type;
        TypeName = typeName;
    }

    /// <summary>
    /// 期望的类型，仅知道节点名称时为 null
    /// </summary>
    public Type Type { get; }

    /// <summary>
    /// 无法识别的类型名称（节点名称）
    /// </summary>
    public string TypeName { get; }

    public override string Message => Type == null || Type.Name == TypeName
        ? "未知的存储节点：" + TypeName
        : "未知的存储节点：" + TypeName + "（" + Type.Name + "）";
}
