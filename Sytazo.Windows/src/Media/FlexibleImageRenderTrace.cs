/*
 * A value that carries only the step a render trace starts from.
 */
using System.Runtime.InteropServices;
using Sytazo.Windows.Media.FlexibleImageModels;

namespace Sytazo.Windows.Media;

/// <summary>
/// 图像渲染轨迹。
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal readonly record struct FlexibleImageRenderTrace
{
  public FlexibleImageRenderTraceStep From { get; init; }
}
