using System.Collections;

namespace Sytazo.Windows;

/// <summary>
/// 判断序列是否只有一项。
/// </summary>
public static class EnumerableOneExtensions
{
    /// <summary>序列恰好只有一项且该项是 <typeparamref name="T" /> 时返回 true。</summary>
    public static bool IsOne<T>(this IEnumerable source)
    {
        var items = source.Cast<object>().Take(2).ToList();
        return items.Count == 1 && items[0] is T;
    }
}
