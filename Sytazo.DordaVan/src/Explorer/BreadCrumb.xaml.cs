/*
 * Hosts a breadcrumb path for a file explorer and raises bubbling routed events when the user
 * picks a crumb or presses back. The assigned item collection is bound to the main items control.
 * When the indexer box reports that crumbs no longer fit, an ellipsis button appears, and it
 * toggles a dropdown listing the cut-off crumbs. The dropdown is collapsed on load, on any mouse
 * press in the owner window, and on listed window messages seen through an HwndSource hook. Both
 * hooks are attached on Loaded and detached on Unloaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Sytazo.Windows;

namespace Sytazo.DordaVan.Explorer
{
    public partial class BreadCrumb
    {
        private ICollection<BreadCrumbItem> _itemsSource;

        public static readonly RoutedEvent BackClickEvent =
            EventManager.RegisterRoutedEvent("BackClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                typeof(BreadCrumb));

        public event RoutedEventHandler BackClick
        {
            add => AddHandler(BackClickEvent, value);
            remove => RemoveHandler(BackClickEvent, value);
        }

        public ICollection<BreadCrumbItem> ItemsSource
        {
            get => _itemsSource;
            set
            {
                // Only a reference-equal collection is skipped; a different instance with the same
                // contents still rebinds the items control.
                if (_itemsSource == value)
                {
                    return;
                }

                _itemsSource = value;
                BreadCrumbItemsControl.ItemsSource = _itemsSource;
            }
        }

        /// <summary>
        /// Both references are cached on the first successful lookup and are not looked up again by
        /// later Loaded events.
        /// </summary>
        private Window _ownerWindow;
        private HwndSource _hwndSource;

        public BreadCrumb()
        {
            InitializeComponent();
            Loaded += BreadCrumb_Loaded;
            Unloaded += BreadCrumb_Unloaded;
        }


        private void BreadCrumb_Unloaded(object sender, RoutedEventArgs e)
        {
            // The cached references are kept so that the next Loaded event can re-attach the same
            // hook and handler.
            _hwndSource?.RemoveHook(WndHook);
            if (_ownerWindow != null)
            {
                _ownerWindow.PreviewMouseDown -= Win_PreviewMouseDown;
            }
        }

        private void BreadCrumb_Loaded(object sender, RoutedEventArgs e)
        {
            // The dropdown always starts collapsed when the control is (re)loaded.
            SetEllipsisIndexerVisibility(false);
            if (_hwndSource == null)
            {
                _hwndSource = PresentationSource.FromVisual(this) as HwndSource;
            }

            // Removing before adding keeps repeated Loaded events from registering the hook twice;
            // the same applies to the handler below.
            _hwndSource?.RemoveHook(WndHook);
            _hwndSource?.AddHook(WndHook);
            if (_ownerWindow == null)
            {
                _ownerWindow = this.VisualAncestor<Window>();
            }

            if (_ownerWindow != null)
            {
                _ownerWindow.PreviewMouseDown -= Win_PreviewMouseDown;
                _ownerWindow.PreviewMouseDown += Win_PreviewMouseDown;
            }
        }

        private IntPtr WndHook(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
        {
            if (BreadPopupCloseMsg.IsCloseMsg(msg))
            {
                SetEllipsisIndexerVisibility(false);
            }

            // Returns zero without setting handled, so every message still reaches normal
            // processing after the dropdown is closed.
            return IntPtr.Zero;
        }

        /// <summary>
        /// PreviewMouseDown tunnels from the window, so any press anywhere in it collapses the
        /// dropdown before the target sees it.
        /// </summary>
        private void Win_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            SetEllipsisIndexerVisibility(false);
        }

        private void EllipsisButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Toggles: a collapsed dropdown opens, and a visible one closes.
            SetEllipsisIndexerVisibility(IndexerItemsControl.Visibility == Visibility.Collapsed);
        }

        private void SetEllipsisIndexerVisibility(bool isVisible)
        {
            IndexerItemsControl.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// <see cref="MouseButtonEventHandler"/>
        /// </summary>
        private void EventSetter_OnHandler(object sender, MouseButtonEventArgs e)
        {
            IndexerItemsControl.Visibility = Visibility.Collapsed;
            // The crumb comes from the clicked element's DataContext; presses on elements without
            // a BreadCrumbItem context only close the dropdown.
            var item = ((FrameworkElement) e.OriginalSource).DataContext as BreadCrumbItem;
            if (item == null)
            {
                return;
            }

            // Marking the press handled stops it from bubbling further once a crumb is selected.
            e.Handled = true;
            RaiseSelectedEvent(item);
        }

        /// <summary>
        /// 前往列表中的元素位置
        /// </summary>
        private void CurrentFolderButton_OnClick(object sender, RoutedEventArgs e)
        {
            IndexerItemsControl.Visibility = Visibility.Collapsed;
            var item = ((FrameworkElement) e.OriginalSource).DataContext as BreadCrumbItem;
            if (item == null)
            {
                return;
            }

            // Unlike the dropdown handler, this leaves the click event unhandled.
            RaiseSelectedEvent(item);
        }

        private void IndexerBox_OnEllipsisChanged(object sender, EnoughSpaceChangedEventArgs e)
        {
            EllipsisPanel.Visibility = e.IsCutted ? Visibility.Visible : Visibility.Collapsed;
            // With no cut items the previous dropdown list is left in place; only the ellipsis
            // panel visibility changes.
            if (e.CuttedCount <= 0)
            {
                return;
            }

            // Cut crumbs are the first ones in source order: with A, B, C, D, E and CuttedCount 3,
            // the dropdown lists A, B, C. Entries that are not BreadCrumbItem are skipped.
            var cuttedSource = BreadCrumbItemsControl.Items.SourceCollection
                .OfType<BreadCrumbItem>().Take(e.CuttedCount).ToList();
            IndexerItemsControl.ItemsSource = cuttedSource;
        }

        private void RaiseSelectedEvent(BreadCrumbItem item)
        {
            var args = new BreadCrumbItemSelectedEventArgs(SelectedEvent, this)
            {
                BreadCrumbItem = item
            };
            RaiseEvent(args);
        }

        private void BackButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Raised on every click whether or not BackCommand is set; the button runs its command
            // separately.
            var args = new RoutedEventArgs(BackClickEvent, this);
            RaiseEvent(args);
        }

        public ICommand BackCommand
        {
            get => _backCommand;
            set
            {
                // Reassigning the same non-null command is ignored; any other value, including
                // null, replaces the button's command.
                if (_backCommand != null && _backCommand == value)
                {
                    return;
                }

                _backCommand = value;
                BackButton.Command = _backCommand;
            }
        }

        private ICommand _backCommand;

        public static readonly RoutedEvent SelectedEvent =
            EventManager.RegisterRoutedEvent("Selected", RoutingStrategy.Bubble,
                typeof(EventHandler<BreadCrumbItemSelectedEventArgs>), typeof(BreadCrumb));

        public event EventHandler<BreadCrumbItemSelectedEventArgs> Selected
        {
            add => AddHandler(SelectedEvent, value);
            remove => RemoveHandler(SelectedEvent, value);
        }
    }
}
