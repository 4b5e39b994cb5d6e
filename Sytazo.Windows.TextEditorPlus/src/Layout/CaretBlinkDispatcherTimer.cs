/*
 * Forwards each tick of a dispatcher timer to a caret manager that it holds only weakly. Once the
 * manager is gone, the timer stops itself on its next tick.
 */
using System;
using System.Windows.Threading;

namespace Sytazo.Windows.TextEditorPlus.Layout;

/// <summary>
/// 光标闪烁计时器
/// </summary>
internal class CaretBlinkDispatcherTimer : DispatcherTimer
{
    /// <summary>
    /// Because the reference is weak, the running timer does not keep the caret manager alive; the
    /// Tick handler finds out on each tick whether the manager still exists.
    /// </summary>
    private readonly WeakReference<CaretManager> _caretManagerWeakRef;

    public CaretBlinkDispatcherTimer(CaretManager caretManager)
    {
        _caretManagerWeakRef = new WeakReference<CaretManager>(caretManager);
        Tick += CaretBlinkDispatcherTimer_Tick;
    }

    private void CaretBlinkDispatcherTimer_Tick(object? sender, EventArgs e)
    {
        if (_caretManagerWeakRef.TryGetTarget(out var caretManager))
        {
            caretManager.OnTick();
        }
        else
        {
            Stop();
        }
    }
}
