/*
 * Lets an element report its own aspect ratio for alignment.
 */
using System.Windows;

namespace Sytazo.Paint.Features;

public interface IAlignmentSelfAspectRatio
{
    /// <summary>
    /// 值为空时，不优先比较，可用于线段
    /// </summary>
    Size? SelfAspectRatio { get; }
}
