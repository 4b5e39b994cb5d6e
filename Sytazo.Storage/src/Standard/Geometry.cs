namespace Sytazo.Storage.Standard;

/// <summary>
///     几何图形数据
/// </summary>
public abstract class Geometry : ComplexType
{
    /// <summary>
    ///     图源类型
    /// </summary>
    public string GeometryType { get; set; }
}
