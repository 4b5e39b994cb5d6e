using System.Windows;
using Sytazo.IO;
namespace Sytazo.Paint.Features;
/// <summary>
/// Which part of an edge is used when aligning.
/// </summary>
internal enum EdgeAlignType
{
    Start, // 从起点开始对齐
    Center, // 居中对齐
    End, // 到终点对齐
}
