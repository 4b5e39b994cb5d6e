/*
 * Opens the board's context menu after a long touch, or on a right-button release from the mouse
 * or a pen, on the host element this action is attached to. On TouchDown any earlier visualizer is
 * closed and a new one is shown at the touch point. When its wait finishes, OnWaitEnough releases
 * stylus capture, drops the visualizer and shows the menu. ShowMenu takes the provider inherited
 * by the host and passes it the selected elements of the nearest ISelectionBox ancestor, or an
 * empty array. Cancel aborts a pending long press.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using Sytazo.Windows.Input;

using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint
{
    /// <summary>
    /// 触控板的动作
    /// </summary>
    public sealed class BoardMenuAction : DeviceAction
    {
        private BoardMenuTouchVisualizer _touchVisualizer;

        private UIElement Host
        {
            get { return (UIElement)AssociatedObject; }
        }

        private UIElement ActualContainer
        {
            get
            {
                // Falls back to the content of the host's window when no Container is set. It is
                // null if the host is not in a window, and then no visualizer is shown.
                return this.Container ?? (UIElement)Window.GetWindow(this.Host)?.Content;
            }
        }

        public UIElement Container { get; set; }

        protected override void OnAttached()
        {
            this.Host.TouchDown += OnTouchDown;
            this.Host.TouchMove += OnTouchMove;
            this.Host.PreviewMouseRightButtonUp += OnPreviewMouseRightButtonUp;
        }

        protected override void OnDetaching()
        {
            this.Host.TouchDown -= OnTouchDown;
            this.Host.TouchMove -= OnTouchMove;
            this.Host.PreviewMouseRightButtonUp -= OnPreviewMouseRightButtonUp;
        }

        private void OnTouchDown(object sender, TouchEventArgs e)
        {
            // Closing the previous visualizer first keeps at most one long-press indicator alive.
            this._touchVisualizer?.Close();
            this._touchVisualizer = new BoardMenuTouchVisualizer { WaitEnough = this.OnWaitEnough };
            var container = this.ActualContainer;
            if (container != null)
            {
                // The touch point is read relative to the host, then translated into the
                // container's coordinates, which is what ShowAndWait expects.
                this._touchVisualizer.ShowAndWait(container, this.Host.TranslatePoint(e.GetTouchPoint(this.Host).Position, container));
            }
        }

        private void OnTouchMove(object sender, TouchEventArgs e)
        {
        }

        private void OnWaitEnough()
        {
            this.Dispatcher.BeginInvoke(new Action(() => Stylus.Capture(null)));
            this._touchVisualizer.Close();
            this._touchVisualizer = null;
            this.ShowMenu();
        }

        internal void Cancel()
        {
            this._touchVisualizer?.Close();
            this._touchVisualizer = null;
        }

        private void OnPreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            var stylus = e.StylusDevice;
            // A null StylusDevice means a real mouse. Events promoted from touch have a non-Stylus
            // tablet type and are skipped, so touch opens the menu only through the long press.
            if (stylus == null || stylus.TabletDevice.Type == TabletDeviceType.Stylus)
            {
                this.ShowMenu();
            }
        }

        private void ShowMenu()
        {
            var element = this.AssociatedObject;
            var contextMenu = BoardContextMenuProvider.GetContextMenuProvider(this.Host)?.GetContextMenu(FindSelectionBox(element)?.SelectedElements ?? new Element[] { });
            if (contextMenu != null)
            {
                // Setting IsOpen is queued on the dispatcher, so it runs after the current input
                // handler returns.
                this.Dispatcher.BeginInvoke(new Action(() => contextMenu.IsOpen = true));
            }
        }

        [Diagnostics.Annotations.Pure]
        [CanBeNull]
        private static ISelectionBox FindSelectionBox([NotNull] DependencyObject element)
        {
            while (element != null)
            {
                // The search starts at the parent, so the starting element itself is never
                // returned.
                var parent = VisualTreeHelper.GetParent(element);

                if (parent is ISelectionBox result)
                {
                    return result;
                }
                element = parent;
            }
            return null;
        }
    }
}
