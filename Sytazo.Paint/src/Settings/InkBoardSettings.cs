/*
 * Holds the pen's appearance as properties that write through SetValue. SetBoardSettingsFrom
 * copies all seven values from another instance. UpdateBoardSettings lets code that only holds a
 * BoardSettings apply one, and it does nothing for any other settings type.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Inks;

namespace Sytazo.Paint.Settings;

/// <summary>
/// 笔的设置：颜色、粗细、缩放、墨迹类型与压感
/// </summary>
public class InkBoardSettings : BoardSettings, IUpdateBoardSettings
{
    /// <summary>
    /// Defaults: black ink, scale 1, thickness 3, pressure used, thickness not normalized, and the
    /// InkType enum's zero value.
    /// </summary>
    private bool _ignorePressure;
    private Color _inkColor = Colors.Black;
    private BitmapImage _inkImage;
    private double _inkScale = 1;
    private double _inkThickness = 3;
    private InkType _inkType;
    private bool _normalizeInkThickness;

    /// <summary>
    /// 忽略压感，笔迹粗细不随压力变化
    /// </summary>
    public bool IgnorePressure { get => _ignorePressure; set => SetValue(ref _ignorePressure, value); }

    public Color InkColor { get => _inkColor; set => SetValue(ref _inkColor, value); }

    /// <summary>
    /// <see cref="InkType.Image"/> 时沿笔迹绘制的图片
    /// </summary>
    public BitmapImage InkImage { get => _inkImage; set => SetValue(ref _inkImage, value); }

    /// <summary>
    /// 粗细的缩放，实际粗细为 <see cref="InkThickness"/> 乘以它
    /// </summary>
    public double InkScale { get => _inkScale; set => SetValue(ref _inkScale, value); }

    public double InkThickness { get => _inkThickness; set => SetValue(ref _inkThickness, value); }

    public InkType InkType { get => _inkType; set => SetValue(ref _inkType, value); }

    /// <summary>
    /// 按页面的缩放归一化粗细，缩放后看到的粗细不变
    /// </summary>
    public bool NormalizeInkThickness { get => _normalizeInkThickness; set => SetValue(ref _normalizeInkThickness, value); }

    /// <summary>
    /// 把另一份设置的值复制过来
    /// </summary>
    public void SetBoardSettingsFrom(InkBoardSettings settings)
    {
        // Every value is assigned through its property, so each copy goes through SetValue like a
        // normal edit. InkImage is a reference type, so both settings objects then point to the
        // same bitmap.
        IgnorePressure = settings.IgnorePressure;
        InkColor = settings.InkColor;
        InkImage = settings.InkImage;
        InkScale = settings.InkScale;
        InkThickness = settings.InkThickness;
        InkType = settings.InkType;
        NormalizeInkThickness = settings.NormalizeInkThickness;
    }

    public void UpdateBoardSettings(BoardSettings boardSettings)
    {
        // An argument of any other BoardSettings type, or null, fails this pattern check and is
        // ignored.
        if (boardSettings is InkBoardSettings inkBoardSettings)
        {
            SetBoardSettingsFrom(inkBoardSettings);
        }
    }
}
