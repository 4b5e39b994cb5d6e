/*
 * Save contract for VisualEffectInkElement, holding the source inks, the effect paths and the
 * container bounds that GetSaveInfo writes and SetSaveInfo reads back. Brushes and bounds use the
 * storage types, which the element converts to and from WPF types with explicit casts.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks.Storage;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Inks.InkEffectModule;

/// <summary>
/// 特效笔迹元素保存信息。
/// </summary>
[SaveInfoContract("VisualEffectInkElement", Description = "特效笔迹的存储信息")]
public class VisualEffectInkElementSaveInfo : ElementSaveInfo
{
	/// <summary>
	/// 注意：此字段只做本地存档，不是撤销/重做依赖项
	/// </summary>
	[SaveInfoMember("InkList", Description = "原始笔迹元素信息")]
	public List<InkSaveInfo> InkList { get; set; }

	/// <summary>
	/// 注意：此字段只做本地存档，不是撤销/重做依赖项
	/// </summary>
	[SaveInfoMember("PathList", Description = "特效笔迹的 Path 信息")]
	public List<VisualEffectInkPathInfo> PathList { get; set; }

	/// <summary>
	/// 注意：此字段只做本地存档，不是撤销/重做依赖项
	/// </summary>
	[SaveInfoMember("ContainerBounds", Description = "特效笔迹的容器范围")]
	public Sytazo.Storage.Standard.Rect ContainerBounds { get; set; }
}

/// <summary>
/// Per-path record of geometry, brushes and dash settings. A Path rebuilt from it gets only these
/// properties, so any other Path property on the original is not saved.
/// </summary>
[SaveInfoContract("VisualEffectInkPathInfo", Description = "特效笔迹的路径信息")]
public class VisualEffectInkPathInfo
{
	/// <summary>
	/// 笔迹里面记录的 Path 数据
	/// </summary>
	[SaveInfoMember("PathData", Description = "笔迹里面记录的 Path 数据")]
	public System.Windows.Media.Geometry PathData { get; set; }

	/// <summary>
	/// 填充画刷
	/// </summary>
	[SaveInfoMember("Fill", Description = "填充画刷")]
	public Sytazo.Storage.Standard.Brush Fill { get; set; }

	/// <summary>
	/// 边框画刷
	/// </summary>
	[SaveInfoMember("Stroke", Description = "边框画刷")]
	public Sytazo.Storage.Standard.Brush Stroke { get; set; }

	/// <summary>
	/// 边框大小
	/// </summary>
	[SaveInfoMember("StrokeThickness", Description = "边框大小")]
	public double StrokeThickness { get; set; }

	/// <summary>
	/// 虚线间隔
	/// </summary>
	[SaveInfoMember("StrokeDashArray", Description = "虚线间隔")]
	public List<double> StrokeDashArray { get; set; }

	/// <summary>
	/// 虚线开始的偏移量
	/// </summary>
	[SaveInfoMember("StrokeDashOffset", Description = "虚线开始的偏移量")]
	public double StrokeDashOffset { get; set; }

	/// <summary>
	/// 虚线两端的绘制方式
	/// </summary>
	[SaveInfoMember("StrokeDashCap", Description = "虚线两端的绘制方式")]
	public System.Windows.Media.PenLineCap StrokeDashCap { get; set; }
}
