/*
 * Opens context menus on the current slide, either for the board or for selected elements. A
 * finger press shows a touch visualizer, and when the wait completes it selects as needed and
 * opens the board or element menu. A right-button click or drag opens the menu directly.
 * _contextMenu holds a menu found from the original source, either on preview mouse down or on
 * finger input start. ShowElementMenu prefers that menu. The finger paths in OnElementClicked and
 * OnElementDragStarted rely on OnInputStarting having created _visualizer for the same input
 * first.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Features;
using Sytazo.Paint.Features.Transformation;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Input;

namespace Sytazo.Paint
{
    public sealed class BoardContextMenuFilter : Filter
    {
        private BoardMenuTouchVisualizer _visualizer;
        /// <summary>
        /// The element under a finger press, recorded at input start. The element-menu callback
        /// later selects it.
        /// </summary>
        private Element _element = null;
        /// <summary>
        /// A menu found by walking up from the input's original source. It is reset when the filter
        /// is switched off.
        /// </summary>
        private ContextMenu _contextMenu = null;

        protected override void OnSwitchOn()
        {
            CurrentSlide.PreviewMouseDown += OnPreviewMouseDown;
        }

        protected override void OnSwitchOff()
        {
            CurrentSlide.PreviewMouseDown -= OnPreviewMouseDown;
            _contextMenu = null;
        }

        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Runs for every mouse button, so the recorded menu may be overwritten before
            // ShowElementMenu reads it.
            _contextMenu = FindContextMenu(e.OriginalSource);
        }

        protected override void OnInputStarting(ModeInputEventArgs e)
        {
            if (e.Type == DeviceType.Finger) {
                // 如果鼠标右键按下时就显示菜单，会出现菜单无法接收触摸事件的问题。
                // 因为 ModeInputEventArgs 的 Type 属性没有给出“鼠标右键像手指一样交互”的值。所以暂时放在这里实现功能。

                // 交互与展示触控菜单
                this._element = e.Element;
                // The visualizer is created once and reused for later finger presses.
                _visualizer = _visualizer ?? new BoardMenuTouchVisualizer();
                // The callback is picked at press time: with no element under the finger the board
                // menu opens, otherwise the element menu.
                _visualizer.WaitEnough = this._element == null ? OnWaitEnoughForBoardMenu : (Action)OnWaitEnoughForElementMenu;
                _visualizer.ShowAndWait(CurrentSlide, e.Position);

                // 记录右键菜单
                _contextMenu = FindContextMenu((e.OriginEventArgs as RoutedEventArgs)?.OriginalSource);
            }
        }

        protected override void OnElementClicked(ModeInputEventArgs e)
        {
            // byDragSelected becomes true when the click point lies inside the Bounds of any
            // selected element. A right-click inside a drag selection then opens the element menu
            // even if the element hit is not itself selected.
            bool byDragSelected = false;
            var select = CurrentSlide.GetSelectedElements();
            if (select!=null&&select.Count > 0) {
                byDragSelected = select.Any(element => element.Bounds.Contains(e.Position));
            }
            if (e.Type == DeviceType.Finger) {

                // A finger click closes the touch visualizer instead of opening a menu here.
                _visualizer.Close();
            }
            else if (e.Button == DeviceButton.Right) {
                // OriginalSource 即为最前上元素这种假设不一定成立，因为命中检测可能是一种考虑实际的手写笔尖的几何特性而设计的更复杂一点的规则。
                if (e.Element == null) {
                    ShowBoardMenu();
                }
                else {
                    // A right-click on an element that is neither selected nor inside a selected
                    // element's bounds opens no menu.
                    if (e.Element.GetIsSelected() || byDragSelected)
                        ShowElementMenu();
                }
            }
        }

        protected override void OnElementDragStarted(ModeInputDragEventArgs e)
        {
            if (e.Type == DeviceType.Finger) {

                // Starting a finger drag closes the visualizer.
                _visualizer.Close();
            }
        }

        protected override void OnElementDragCompleted(ModeInputDragEventArgs e)
        {
            if (e.Button == DeviceButton.Right) {
                // The menu choice runs later on the current dispatcher, and it reads the slide's
                // selection at that point: with no selection the board menu opens, otherwise the
                // element menu.
                Dispatcher.CurrentDispatcher.InvokeAsync(delegate
                {
                    if (!e.Slide.GetSelectedElements().Any()) {
                        ShowBoardMenu();
                    }
                    else {
                        ShowElementMenu();
                    }
                });
            }
        }

        private void OnWaitEnoughForBoardMenu()
        {
            // Releases stylus capture before the menu opens.
            Stylus.Capture(null);
            CurrentSlide.ClearAndSelect();

            _visualizer.Close();

            ShowBoardMenu();
        }

        private void OnWaitEnoughForElementMenu()
        {
            Stylus.Capture(null);
            if (this._element != null) {
                // With Shift or Ctrl held, the pressed element is added to the selection.
                // Otherwise the selection is replaced only when the element is not already
                // selected, so an existing multi-selection that includes it stays intact.
                if (InputProcessor.WithShift || InputProcessor.WithCtrl) {
                    CurrentSlide.AppendSelect(_element);
                }
                else {
                    if (!this._element.GetIsSelected()) {
                        CurrentSlide.ClearAndSelect(this._element);
                    }
                }
            }

            _visualizer.Close();


            ShowElementMenu();
        }

        private void ShowBoardMenu()
        {
            // A locked slide never shows the board menu.
            if (SlideHelper.GetIsSlideLock(CurrentSlide)) {
                return;
            }
            var menu = CurrentSlide.GetBoardContextMenuProvider()?.GetContextMenu();
            if (menu != null) {
                // The menu is opened through BeginInvoke rather than at once.
                Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() => { menu.IsOpen = true; }));
            }
        }

        private void ShowElementMenu()
        {
            ContextMenu menu;
            // Order of choice: first the menu recorded from the input source, then the first
            // selected element's own ContextMenu, then the provider's menu for the selection, then
            // the provider's board menu.
            if (this._contextMenu == null) {
                this._contextMenu = EnsureSpecialContextMenu();
            }
            if (this._contextMenu != null) {
                menu = _contextMenu;
            }
            else if (CurrentSlide.GetSelectedElements().Any()) {
                menu = CurrentSlide.GetBoardContextMenuProvider()?.GetContextMenu(CurrentSlide.GetSelectedElements());
            }
            else {
                menu = CurrentSlide.GetBoardContextMenuProvider()?.GetContextMenu();
            }
            if (menu != null) {
                Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() => { menu.IsOpen = true; }));
            }
        }

        private ContextMenu EnsureSpecialContextMenu()
        {
            var elements = CurrentSlide.GetSelectedElements();
            if (elements == null) {
                return null;
            }
            foreach (var element in elements) {
                var menu = element.ContextMenu;
                if (menu != null) {
                    return menu;
                }
            }
            return null;
        }

        [CanBeNull]
        private ContextMenu FindContextMenu([CanBeNull] object originalSource)
        {
            var frameworkElement = originalSource as FrameworkElement;
            // Walks up logical parents until a FrameworkElement has a ContextMenu, or until an
            // Element is reached. An Element stops the walk even when its ContextMenu is null. For
            // example, a TextBlock inside an Element with no menus returns null. A parent that is
            // not a FrameworkElement also ends the walk with null.
            while (frameworkElement != null && frameworkElement.ContextMenu == null && !(frameworkElement is Element)) {
                frameworkElement = frameworkElement.Parent as FrameworkElement;
            }
            return frameworkElement?.ContextMenu;
        }
    }
}
