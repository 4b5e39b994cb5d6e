/*
 * Abstract base for eraser event data that carries the eraser handler in use and an integer X, Y,
 * Width, Height rectangle; only subclasses can construct it.
 */
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Inks;

#pragma warning disable CS1591 // 缺少对公共可见类型或成员的 XML 注释

/// <summary>
/// 橡皮路径事件参数
/// </summary>
[PublicAPI]
public abstract class EraseEventArgs : OperationSynchronousEventArgs
{
    protected EraseEventArgs()
    {
    }

    public EraserHandler CurrentEraser { get; set; }

    public int X { get; set; }

    public int Y { get; set; }

    public int Width { get; set; }

    public int Height { get; set; }
}
