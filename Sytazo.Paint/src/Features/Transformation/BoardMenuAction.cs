/*
 * Opens a board context menu after a touch is held long enough, or when the right button is
 * released by a mouse or pen. A touch-down replaces any running BoardMenuTouchVisualizer and shows
 * a new one at the touch point in the container. When the hold finishes, stylus capture is
 * released and the visualizer is discarded. ShowMenu then asks the host's context menu provider
 * for a menu built from the selection of the nearest ancestor ISelectionBox.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.SelectionBoxs;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Features.Transformation;

public sealed class BoardMenuAction : DeviceAction
{
    private BoardMenuTouchVisualizer _TouchVisualizer;
    private UIElement _Container;

    private UIElement Host => (UIElement) AssociatedObject;

    /// <summary>
    /// Falls back to the content of the host's window when no Container is set; the result is null
    /// if the host is not in a window.
    /// </summary>
    private UIElement ActualContainer => Container ?? (UIElement) Window.GetWindow(Host)?.Content;

    public UIElement Container
    {
        get => _Container;
        set => _Container = value;
    }

    protected override void OnAttached()
    {
        Host.TouchDown += OnTouchDown;
        Host.TouchMove += OnTouchMove;
        Host.PreviewMouseRightButtonUp += OnPreviewMouseRightButtonUp;
    }

    protected override void OnDetaching()
    {
        Host.TouchDown -= OnTouchDown;
        Host.TouchMove -= OnTouchMove;
        Host.PreviewMouseRightButtonUp -= OnPreviewMouseRightButtonUp;
    }

    private void OnTouchDown(object sender, TouchEventArgs e)
    {
        // Closing the previous visualizer first keeps at most one hold indicator alive per action.
        _TouchVisualizer?.Close();
        _TouchVisualizer = new BoardMenuTouchVisualizer { WaitEnough = OnWaitEnough };
        var container = ActualContainer;
        // Without a container nothing is shown, but the new visualizer stays in the field, so a
        // later Cancel or touch-down still closes it.
        if (container == null) return;
        _TouchVisualizer.ShowAndWait(container, Host.TranslatePoint(e.GetTouchPoint(Host).Position, container));
    }

    private void OnTouchMove(object sender, TouchEventArgs e)
    {
    }

    private void OnWaitEnough()
    {
        Dispatcher.BeginInvoke(() => Stylus.Capture(null));

        _TouchVisualizer.Close();
        _TouchVisualizer = null;
        ShowMenu();
    }

    internal void Cancel()
    {
        _TouchVisualizer?.Close();
        _TouchVisualizer = null;
    }

    private void OnPreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
    {
        // A null StylusDevice means a real mouse, and Stylus means a pen; touch-promoted clicks
        // fall through here because touch uses the hold path.
        if (e.StylusDevice == null || e.StylusDevice.TabletDevice.Type == TabletDeviceType.Stylus)
        {
            ShowMenu();
        }
    }

    private void ShowMenu()
    {
        // When no ancestor selection box exists, an empty array is passed, so the provider still
        // gets a non-null selection.
        var menu = BoardContextMenuProvider.GetContextMenuProvider(Host)?.GetContextMenu(FindSelectionBox(AssociatedObject)?.SelectedElements ?? new Element[0]);
        if (menu != null)
        {
            // Opening is deferred through the dispatcher rather than set inside the current input
            // handler.
            Dispatcher.BeginInvoke(() => menu.IsOpen = true);
        }
    }

    [CanBeNull]
    [Pure]
    private static ISelectionBox FindSelectionBox([NotNull] DependencyObject element)
    {
        while (element != null)
        {
            var parent = VisualTreeHelper.GetParent(element);
            if (parent is ISelectionBox selection)
                return selection;
            element = parent;
        }

        return null;
    }
}
