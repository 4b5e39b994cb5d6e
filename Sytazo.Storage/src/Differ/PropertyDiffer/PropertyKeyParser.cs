/*
 * Splits a dotted property path into its first segment and the rest, and reads that first segment
 * as an optional list-item selector. ListItemPropertyExtension pairs such a parsed key with the
 * item it matched.
 */
namespace Sytazo.Storage.Differ.PropertyDiffer;

/// <summary>
/// 属性路径键的解析：以 "." 分隔，例如 "Slide.Elements.Id=7.X"。
/// <see cref="Current"/> 为第一段，<see cref="Next"/> 为其余部分；形如 "Id=7"（或 "[Id=7]"）的段是列表项的选择器。
/// </summary>
internal class PropertyKeyParser
{
    public PropertyKeyParser(string key)
    {
        key ??= string.Empty;
        // Only the first dot splits: "a.b.c" gives Current "a" and Next "b.c". A key with no dot,
        // or a null key, gives an empty Next.
        var index = key.IndexOf('.');
        Current = index < 0 ? key : key.Substring(0, index);
        Next = index < 0 ? string.Empty : key.Substring(index + 1);

        var selector = Current.Trim('[', ']');
        // "[Id=7]" trims to "Id=7", giving key "Id" and value "7". A segment without '=' keeps its
        // whole text as the key, with a null value.
        var equal = selector.IndexOf('=');
        PropertySelectorKey = equal < 0 ? selector : selector.Substring(0, equal);
        PropertySelectorValue = equal < 0 ? null : selector.Substring(equal + 1);
    }

    public string Current { get; }

    public string Next { get; }

    public string PropertySelectorKey { get; }

    public string PropertySelectorValue { get; }

    public override string ToString() => Current;
}

/// <summary>
/// 列表项属性的扩展：指向列表中由选择器选中的项。
/// </summary>
internal class ListItemPropertyExtension
{
    public ListItemPropertyExtension(bool isTerminal, PropertyKeyParser key, SaveInfo itemSaveInfo)
    {
        IsTerminal = isTerminal;
        Key = key;
        ItemSaveInfo = itemSaveInfo;
    }

    /// <summary>
    /// 键是否止于该列表项（此时赋值即增删该项）
    /// </summary>
    public bool IsTerminal { get; }

    public PropertyKeyParser Key { get; }

    /// <summary>
    /// 选中的项，没有匹配时为 null
    /// </summary>
    public SaveInfo ItemSaveInfo { get; }
}
