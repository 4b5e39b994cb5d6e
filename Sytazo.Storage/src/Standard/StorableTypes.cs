using System.Globalization;

namespace Sytazo.Storage.Standard;

/// <summary>
///     以一个字符串编码保存的存储数据类型
/// </summary>
public abstract class EncodedType : IStorableType
{
    /// <summary>
    ///     将存储对象编码为字符串
    /// </summary>
    public abstract string Encode();

    /// <summary>
    ///     从字符串解码；格式不正确时返回 false，对象保持不变
    /// </summary>
    public abstract bool TryDecode(string value);

    public StorableNode Deparse()
    {
        return new StorableNode { Value = Encode() };
    }

    public void Parse(StorableNode node)
    {
        TryDecode(node.StringValue);
    }

    /// <summary>
    /// Numbers are written round-trip in the invariant culture and joined with commas, e.g.
    /// "1.5,2".
    /// </summary>
    protected static string Join(params double[] values)
    {
        return string.Join(",", values.Select(v => v.ToString("R", CultureInfo.InvariantCulture)));
    }

    /// <summary>
    /// Splits comma separated numbers; succeeds only with exactly count numbers.
    /// </summary>
    protected static bool TrySplit(string value, int count, out double[] values)
    {
        values = null;
        if (string.IsNullOrWhiteSpace(value)) return false;
        var parts = value.Split(',');
        if (parts.Length != count) return false;
        var result = new double[count];
        for (var i = 0; i < count; i++)
        {
            if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result[i]))
                return false;
        }

        values = result;
        return true;
    }
}

/// <summary>
///     以名称保存的枚举式存储数据类型
/// </summary>
public abstract class EnumType : IStorableType
{
    /// <summary>
    ///     名称
    /// </summary>
    public string Value { get; set; }

    public StorableNode Deparse()
    {
        return new StorableNode { Value = Value };
    }

    public void Parse(StorableNode node)
    {
        Value = node.StringValue;
    }
}

/// <summary>
///     由多个子节点组成的存储数据类型，节点名称为所属成员的名称
/// </summary>
public abstract class CompoundType : IStorableType
{
    protected IReferenceManager ReferenceManager;

    /// <summary>
    ///     节点名称
    /// </summary>
    public string Name { get; set; }

    public abstract StorableNode Deparse();

    public abstract void Parse(StorableNode node);

    public void SetReferenceManager(IReferenceManager referenceManager)
    {
        ReferenceManager = referenceManager;
    }
}

/// <summary>
///     可降级的数组：无法加载的元素节点保存在 <see cref="UnknownNode"/> 中，保存时原样写回
/// </summary>
public class FallbackArray<T> : List<T>, IFallbackArray
{
    public IList<StorableNode> UnknownNode { get; } = new List<StorableNode>();
}
