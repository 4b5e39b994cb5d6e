/*
 * A one-way converter that turns a value's string form into a Visibility. It tests the three
 * configured strings in a fixed order and falls back to DefaultVisibility when none match.
 */
using System.Globalization;
using System.Windows.Data;

namespace Sytazo.Windows.Controls;

/// <summary>
/// 按值的字符串形式决定可见性：等于 <see cref="Visible" />、<see cref="Hidden" /> 或 <see cref="Collapsed" /> 时取对应状态，
/// 都不等（或未设置）时取 <see cref="DefaultVisibility" />。null 按空字符串处理。
/// </summary>
public class VisibilityConverter : IValueConverter
{
    public string? Visible { get; set; }

    public string? Hidden { get; set; }

    public string? Collapsed { get; set; }

    public Visibility DefaultVisibility { get; set; } = Visibility.Visible;

    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // The comparison is ordinal and case-sensitive, and the checks run in order. With
        // Visible="1" and Hidden="1", a value of 1 returns Visible because that test comes first.
        var text = value?.ToString() ?? string.Empty;
        if (Visible is not null && text == Visible)
        {
            return Visibility.Visible;
        }

        if (Hidden is not null && text == Hidden)
        {
            return Visibility.Hidden;
        }

        return Collapsed is not null && text == Collapsed ? Visibility.Collapsed : DefaultVisibility;
    }

    /// <summary>
    /// Only source-to-target conversion exists, so a TwoWay binding throws when it pushes a value
    /// back.
    /// </summary>
    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}
