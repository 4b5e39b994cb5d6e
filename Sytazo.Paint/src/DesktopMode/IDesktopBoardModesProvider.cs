/*
 * Supplies the pen and eraser modes for the desktop board, and is disposable.
 */
using System;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.DesktopMode
{
    public interface IDesktopBoardModesProvider : IDisposable
    {
        Mode PenMode { get; }
        Mode EraserMode { get; }
    }
}
