/*
 * Lets a selection box element drag the current selection around the slide and keeps the element's
 * cursor in step. On drag start it gets the slide's Transformer and starts a Translate transform
 * on the selection. Each delta passes the offset from the drag origin, and completion or cancel
 * ends the transform, with cancel passing true. Cursor changes apply only when the element had its
 * default cursor at load and no stylus is active.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Features.Transformation;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <inheritdoc />
    internal class SelectionBoxTranslateAction : SelectionBoxAction
    {
        private Transformer _transformer;
        /// <summary>
        /// Set at Loaded; true when the element's effective Cursor equals the property default,
        /// meaning nothing else has set a cursor that this action would overwrite.
        /// </summary>
        private bool _isDefaultCursor;

        private new FrameworkElement AssociatedObject => (FrameworkElement)base.AssociatedObject;

        /// <inheritdoc />
        internal SelectionBoxTranslateAction()
        {
            // Handlers are wired in the constructor, so they are in place before the action is
            // attached to an element.
            Starting += OnStarting;
            Completed += OnCompleted;
            DragStarted += OnDragStarted;
            DragDelta += OnDragDelta;
            DragCompleted += OnDragCompleted;
            Canceled += OnCanceled;
        }

        /// <inheritdoc />
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.Loaded += OnLoaded;
            this.AssociatedObject.MouseEnter += OnMouseEnter;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.AssociatedObject.Loaded -= OnLoaded;
            _isDefaultCursor = this.AssociatedObject.GetValue(FrameworkElement.CursorProperty)
                               == FrameworkElement.CursorProperty.DefaultMetadata.DefaultValue;
        }

        private void OnMouseEnter(object sender, MouseEventArgs mouseEventArgs)
        {
            // One-shot: the first hover shows the draggable cursor, and later OnCompleted puts it
            // back after each drag.
            this.AssociatedObject.MouseEnter -= OnMouseEnter;
            SetCursor(s => s.Board.GetSettings<CursorBoardSettings>().DragableCursor);
        }

        private void OnStarting(object sender, EventArgs eventArgs)
        {
            SetCursor(s => s.Board.GetSettings<CursorBoardSettings>().DraggingCursor);
        }

        private void OnCompleted(object sender, EventArgs e)
        {
            SetCursor(s => s.Board.GetSettings<CursorBoardSettings>().DragableCursor);
        }

        private void OnDragStarted(object sender, DeviceInputDragEventArgs e)
        {
            _transformer = Transformer.GetTransformer(CurrentSlide);
            _transformer.StartTransform(SelectionOperator, TransformBehavior.Translate);
            // For touch drags, cancels any board menu action on the same element, so that action
            // stops handling input that has become a drag.
            if (e.Type == DeviceType.Touch)
            {
                var boardMenuAction = DeviceInput.GetDeviceActions(this.AssociatedObject).OfType<BoardMenuAction>().FirstOrDefault();
                boardMenuAction?.Cancel();
            }
        }

        private void OnDragDelta(object sender, DeviceInputDragEventArgs e)
        {
            // The transformer receives the offset measured against the drag origin.
            _transformer.PerformTransform(e.OffsetToOrigin);
        }
        private void OnDragCompleted(object sender, DeviceInputDragEventArgs e)
        {
            _transformer.CompleteTransform();
            // Cleared so a Canceled raised after completion finds nothing to end.
            _transformer = null;
        }

        private void OnCanceled(object sender, EventArgs e)
        {
            // Null-conditional because a cancel can arrive before any drag started; true is passed
            // to CompleteTransform for a cancel, unlike a normal completion.
            _transformer?.CompleteTransform(true);
            _transformer = null;
        }

        private void SetCursor([NotNull] Func<BoardSettingsProvider, Cursor> getCursor)
        {
            if (getCursor == null) throw new ArgumentNullException(nameof(getCursor));
            // Leaves the cursor alone when the element had its own cursor at load or a stylus
            // device is current.
            if (!_isDefaultCursor || Stylus.CurrentStylusDevice != null)
            {
                return;
            }
            var settings = CurrentSlide.Settings();
            // A null settings provider skips the change rather than throwing.
            if (settings != null)
            {
                this.AssociatedObject.SetValue(FrameworkElement.CursorProperty, getCursor(settings));
            }
        }
    }
}
