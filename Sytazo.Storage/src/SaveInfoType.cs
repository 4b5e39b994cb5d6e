namespace Sytazo.Storage;

/// <summary>
/// SaveInfo标准节点 的类型。保存在标签中，用于序列化/反序列化时，区分SaveInfo对象（节点）类型，以便于SaveInfo会映射到合适的SaveInfo类型。
/// </summary>
public enum SaveInfoType
{
    /// <summary>
    /// Unset is the default value, so a node whose type tag was never set reads as Unset.
    /// </summary>
    Unset = default,

    /// <summary>
    /// 该节点所代表的类型应当映射到具有 SaveInfoMemberAttribute 的属性
    /// 位于父级中
    /// </summary>
    Property,

    /// <summary>
    /// 该节点所代表的类型映射为一个元素
    /// 位于父级中
    /// 使用时还需要输入元素名称
    /// </summary>
    Element,

    /// <summary>
    /// 该节点所代表的类型应当映射为一个容器，无属性名称，(不能用于Unknown节点解析)
    /// 位于父级中
    /// </summary>
    Container,

    /// <summary>
    /// The following values are bits that a contract combines with "|", e.g. an element whose
    /// changes are saved as differences.
    /// </summary>
    DifferencesElement = 4,

    Common = 8,

    AutoDiff = 16
}
