/*
 * Opens the board or element context menu after a right mouse click, at the end of a right-button
 * drag, or when a touch is held long enough. For touch, OnInputStarting shows a
 * BoardMenuTouchVisualizer whose WaitEnough callback opens the menu, and a tap or drag start
 * closes that visualizer first. While the filter is switched on, a preview mouse-down handler
 * remembers any ContextMenu found above the pressed visual, and the element menu prefers it over
 * the provider's menu.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Sytazo.Windows.Input;

namespace Sytazo.Paint
{
    /// <summary>
    /// 画板右键菜单过滤器。
    /// </summary>
    public sealed class BoardContextMenuFilter : Filter
    {
        /// <summary>
        /// Created on the first touch and reused afterwards; the touch branches of the tap and
        /// drag-start handlers rely on OnInputStarting having created it.
        /// </summary>
        private BoardMenuTouchVisualizer _touchVisualizer;
        /// <summary>
        /// Element under the first touch, or null when the touch began on empty board.
        /// </summary>
        private Element _touchHitElement;
        private ContextMenu _specialContextMenu;

        protected override void OnSwitchOn()
        {
            CurrentSlide.PreviewMouseDown += OnPreviewMouseDown;
        }

        protected override void OnSwitchOff()
        {
            CurrentSlide.PreviewMouseDown -= OnPreviewMouseDown;
            _specialContextMenu = null;
        }

        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement source = e.OriginalSource as FrameworkElement;
            // Walks up logical parents until it finds a ContextMenu or reaches an Element, whose
            // own ContextMenu (possibly null) is then taken. A menu set on an inner part of an
            // element therefore wins.
            while (source != null && source.ContextMenu == null && !(source is Element))
            {
                source = source.Parent as FrameworkElement;
            }

            // Recorded on every press, so it reflects the latest mouse-down; it is null when the
            // chain has no menu.
            _specialContextMenu = source?.ContextMenu;
        }

        protected override void OnInputStarting(ModeInputEventArgs e)
        {
            if (e.Type == DeviceType.Touch)
            {
                _touchHitElement = e.Element;
                _touchVisualizer = _touchVisualizer ?? new BoardMenuTouchVisualizer();
                // Decides at touch-down which menu a long press will open: the board menu for
                // empty space, the element menu otherwise.
                _touchVisualizer.WaitEnough = _touchHitElement == null ?
                    new System.Action(OnWaitEnoughForBoardMenu) :
                    OnWaitEnoughForElementMenu;
                _touchVisualizer.ShowAndWait(CurrentSlide, e.Position);
            }
        }

        protected override void OnElementClicked(ModeInputEventArgs e)
        {
            if (e.Type == DeviceType.Touch)
            {
                _touchVisualizer.Close();
            }
            else
            {
                if (e.Button == DeviceButton.Right)
                {
                    if (e.Element == null)
                    {
                        ShowBoardMenu();
                    }
                    else
                    {
                        // A right click on an unselected element opens no menu.
                        if (e.Element.GetIsSelected())
                        {
                            ShowElementMenu();
                        }
                    }
                }
            }
        }

        protected override void OnElementDragStarted(ModeInputDragEventArgs e)
        {
            if (e.Type == DeviceType.Touch)
            {
                _touchVisualizer.Close();
            }
        }

        protected override void OnElementDragCompleted(ModeInputDragEventArgs e)
        {
            // Unlike a click, a right-button drag that ends on an element opens the element menu
            // without checking selection.
            if (e.Button == DeviceButton.Right)
            {
                if (e.Element == null)
                {
                    ShowBoardMenu();
                }
                else
                {
                    ShowElementMenu();
                }
            }
        }

        private void OnWaitEnoughForBoardMenu()
        {
            Stylus.Capture(null);
            CurrentSlide.ClearAndSelect();
            _touchVisualizer.Close();
            ShowBoardMenu();
        }

        private void OnWaitEnoughForElementMenu()
        {
            Stylus.Capture(null);
            if (_touchHitElement != null)
            {
                // With Shift or Ctrl held, the touched element joins the selection. Otherwise an
                // element that is already selected leaves the selection as it is, so a long press
                // on one of several selected elements opens the menu for all of them.
                if (WithShift || WithCtrl)
                {
                    CurrentSlide.AppendSelect(_touchHitElement);
                }
                else
                {
                    if (!_touchHitElement.GetIsSelected())
                    {
                        CurrentSlide.ClearAndSelect(_touchHitElement);
                    }
                }
            }
            _touchVisualizer.Close();
            ShowElementMenu();
        }

        private void ShowBoardMenu()
        {
            var menu = CurrentSlide.GetBoardContextMenuProvider()?.GetContextMenu();
            if (menu != null)
            {
                #region 转到 Dispatcher 处理

                // 原因： Board_IsOpenPropertyChanged 里会设置画板的 Clip。
                // 注意，使用 BeginInvole 不能代替 Loaded，因为此时画板与菜单尚未挂载，菜单的 Loaded 不可用。
                Dispatcher.CurrentDispatcher.BeginInvoke((System.Action)(() =>
                {
                    menu.IsOpen = true;
                }));

                #endregion 转到 Dispatcher 处理
            }
        }

        private void ShowElementMenu()
        {
            // A menu found by the preview mouse-down walk takes priority. Otherwise the provider
            // builds one for the current selection, and a null result opens nothing.
            var menu = _specialContextMenu ??
                       CurrentSlide.GetBoardContextMenuProvider()?.GetContextMenu(CurrentSlide.SelectedElements());
            if (menu != null)
            {
                #region 转到 Dispatcher 处理

                // 原因： Board_IsOpenPropertyChanged 里会设置画板的 Clip。
                // 注意，使用 BeginInvole 不能代替 Loaded，因为此时画板与菜单尚未挂载，菜单的 Loaded 不可用。
                Dispatcher.CurrentDispatcher.BeginInvoke((System.Action)(() =>
                {
                    menu.IsOpen = true;
                }));

                #endregion 转到 Dispatcher 处理
            }
        }
    }
}
