/*
 * Keeps one frozen SolidColorBrush for each color string, with keys compared case-insensitively,
 * so "Red" and "red" share one instance, while "#4183d9" and "#FF4183D9" are different keys.
 */
using System.Collections.Concurrent;

namespace Sytazo.Windows.Media;

/// <summary>
///   按颜色字符串共享冻结的纯色画刷。
/// </summary>
public static class BrushCreator
{
  private static readonly ConcurrentDictionary<string, SolidColorBrush> Brushes = new(StringComparer.OrdinalIgnoreCase);

  /// <summary>
  ///   取颜色字符串（如 "#FF52E0A4"、"#4183d9"、"Red"）对应的冻结画刷，同一颜色字符串总返回同一个实例。
  /// </summary>
  /// <exception cref="FormatException">不是有效的颜色。</exception>
  public static SolidColorBrush GetOrCreate(string color) => Brushes.GetOrAdd(color, key =>
  {
    // If the string cannot be parsed, the exception escapes GetOrAdd and nothing is cached.
    var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(key));
    // Freezing makes the shared brush read-only and usable on any thread.
    brush.Freeze();
    return brush;
  });
}
