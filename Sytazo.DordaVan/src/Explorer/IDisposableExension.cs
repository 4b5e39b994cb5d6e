/*
 * Extends IDisposable with a disposing flag, a Bound rectangle, and an OnDisposed event that
 * passes a Rect.
 */
using System;
using System.Windows;

namespace Sytazo.DordaVan.Explorer
{
    public interface IDisposableExension : IDisposable
    {

        bool IsDisposing { get; set; }

        event Action<Rect> OnDisposed;

        Rect Bound { get; set; }

    }
}
