using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Features.Elements.Images;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Images;

/// <summary>
/// These are plain auto-properties that never raise PropertyChanged themselves, so changing one
/// does not redraw an outline that was already built.
/// </summary>
public class PictureOutlineDescription : INotifyPropertyChanged
{
    /// <summary>
    /// 描边形状
    /// </summary>
    public Geometry OutlineGeometry { get; set; }

    /// <summary>
    /// 描边宽度
    /// </summary>
    public double OutlineThickness { get; set; }

    /// <summary>
    /// 描边边距
    /// </summary>
    public Thickness OutlineMargin { get; set; }

    /// <summary>
    /// 描边颜色
    /// </summary>
    public Brush OutlineBrush { get; set; }

    /// <summary>
    /// 描边线类型
    /// </summary>
    public LineType OutlineType { get; set; }

    /// <summary>
    /// 默认效果
    /// </summary>
    public Effect DefaultEffect { get; set; }

    /// <summary>
    /// 属性发生变化
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// 属性发生变化
    /// </summary>
    /// <param name="propertyName"></param>
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
