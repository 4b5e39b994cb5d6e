using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Windows.Internal;

namespace Sytazo.Windows.Behaviors
{
    /// <summary>
    /// Lets the items of an ItemsControl be dragged out. Set an instance of a subclass on the control through the
    /// attached Behavior property; the subclass gives the data and the window that follows the pointer for the
    /// item's container.
    /// </summary>
    public abstract class ItemsDragBehavior
    {
        public static readonly DependencyProperty BehaviorProperty = DependencyProperty.RegisterAttached(
            "Behavior", typeof(ItemsDragBehavior), typeof(ItemsDragBehavior), new PropertyMetadata(null, OnBehaviorChanged));

        private ItemsControl _itemsControl;

        private FrameworkElement _pressedItem;

        private Point _pressedPoint;

        private DragDropWindow _window;

        public static ItemsDragBehavior GetBehavior(DependencyObject element)
        {
            return (ItemsDragBehavior)element.GetValue(BehaviorProperty);
        }

        public static void SetBehavior(DependencyObject element, ItemsDragBehavior value)
        {
            element.SetValue(BehaviorProperty, value);
        }

        protected abstract DragDropWindow CreateDragDropWindow(FrameworkElement draggedItem);

        protected abstract DataObject GetDragData(FrameworkElement draggedItem);

        private static void OnBehaviorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var itemsControl = (ItemsControl)d;
            if (e.OldValue is ItemsDragBehavior old)
            {
                itemsControl.PreviewMouseLeftButtonDown -= old.OnPressed;
                itemsControl.PreviewMouseMove -= old.OnMoved;
                itemsControl.QueryContinueDrag -= old.OnQueryContinueDrag;
            }

            if (e.NewValue is ItemsDragBehavior behavior)
            {
                behavior._itemsControl = itemsControl;
                itemsControl.PreviewMouseLeftButtonDown += behavior.OnPressed;
                itemsControl.PreviewMouseMove += behavior.OnMoved;
                itemsControl.QueryContinueDrag += behavior.OnQueryContinueDrag;
            }
        }

        private void OnPressed(object sender, MouseButtonEventArgs e)
        {
            _pressedItem = ItemsControl.ContainerFromElement(_itemsControl, (DependencyObject)e.OriginalSource) as FrameworkElement;
            _pressedPoint = e.GetPosition(_itemsControl);
        }

        private void OnMoved(object sender, MouseEventArgs e)
        {
            if (_pressedItem == null || e.LeftButton != MouseButtonState.Pressed)
            {
                _pressedItem = null;
                return;
            }

            Vector moved = e.GetPosition(_itemsControl) - _pressedPoint;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            FrameworkElement item = _pressedItem;
            _pressedItem = null;
            DataObject data = GetDragData(item);
            if (data == null)
            {
                return;
            }

            _window = CreateDragDropWindow(item);
            if (_window != null)
            {
                DragDropExtension.SetThumbnail(data, _window);
                _window.Show();
                MoveWindowToPointer();
            }

            // The pressed button inside the item lets go, so the drag does not end in its click.
            Mouse.Capture(null);
            try
            {
                DragDrop.DoDragDrop(_itemsControl, data, DragDropEffects.Copy);
            }
            finally
            {
                // A drop target that took the window has disposed it; otherwise it goes here.
                _window?.Dispose();
                _window = null;
            }
        }

        private void OnQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // The drag runs its own loop with no mouse events, so the window follows the cursor from here.
            MoveWindowToPointer();
        }

        private void MoveWindowToPointer()
        {
            PresentationSource source = PresentationSource.FromVisual(_itemsControl);
            if (_window == null || source == null)
            {
                return;
            }

            System.Drawing.Point cursor = System.Windows.Forms.Cursor.Position;
            Point position = source.CompositionTarget.TransformFromDevice.Transform(new Point(cursor.X, cursor.Y));
            _window.Left = position.X - _window.ActualWidth / 2;
            _window.Top = position.Y - _window.ActualHeight / 2;
        }
    }
}
