/*
 * Moves the selection by dragging it through the slide's Transformer and manages the cursor shown
 * over the box. Cursor changes happen only if the box's cursor still had its default value when it
 * first loaded, and never while a stylus is active. Starting a touch drag also cancels a board
 * menu action on the same object.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Mezzo.Extensions;
using Sytazo.Mezzo.Windows.Input;
using Sytazo.Mezzo.Windows.Interactivity;
using Sytazo.Mezzo.Windows.Media;
using Sytazo.Paint.SelectionBoxs;
using Sytazo.Windows.Input;

namespace Sytazo.Paint {
  internal class SelectionBoxTranslateAction : SelectionBoxAction {
    internal SelectionBoxTranslateAction() {
      Starting+=OnStarting;
      Completed+=OnCompleted;
      DragStarted += OnDragStarted;
      DragDelta += OnDragDelta;
      DragCompleted += OnDragCompleted;
      Canceled += OnCanceled;
    }
     
    protected override void OnAttached() {
      base.OnAttached();
      ((FrameworkElement)AssociatedObject).Loaded += OnLoaded;
      ((FrameworkElement)AssociatedObject).MouseEnter += OnMouseEnter;
    }

    private void OnLoaded(object sender, RoutedEventArgs e) {
      ((FrameworkElement)AssociatedObject).Loaded -= OnLoaded;
      // Compares the effective cursor with the property's default, so a cursor set elsewhere turns
      // off this class's cursor changes.
      _isCursorEnabled = AssociatedObject.GetValue(FrameworkElement.CursorProperty) == FrameworkElement.CursorProperty.DefaultMetadata.DefaultValue;
    }

    /// <summary>
    /// Runs once and shows the draggable cursor on the first hover. After that, Starting and
    /// Completed switch between the dragging and draggable cursors.
    /// </summary>
    private void OnMouseEnter(object sender, MouseEventArgs mouseEventArgs) {
      ((FrameworkElement)AssociatedObject).MouseEnter -= OnMouseEnter;
      SetCursor(s => s.DragableCursor);
    }

    private void OnStarting(object sender, EventArgs eventArgs) {
      SetCursor(s => s.DraggingCursor);
    }

    private void OnCompleted(object sender, EventArgs e) {
      SetCursor(s => s.DragableCursor);
    }

    private void OnDragStarted(object sender, DeviceInputDragEventArgs e) {
      _transformer = Transformer.GetTransformer(CurrentSlide);
      _transformer.StartTransform(SelectionOperator, TransformBehavior.Translate, TransformStepKind.RelativeToOrigin);

      if (e.Type == DeviceType.Touch) {
        // Only touch drags cancel, and only the first BoardMenuAction attached to the same object.
        AssociatedObject.GetDeviceActions().OfType<BoardMenuAction>().FirstOrDefault()?.Cancel();
      }
    }

    private void OnDragDelta(object sender, DeviceInputDragEventArgs e) {
      _transformer.PerformTransform(e.OffsetToOrigin);
    }

    private void OnDragCompleted(object sender, DeviceInputDragEventArgs e) {
      _transformer.CompleteTransform();
      _transformer = null;
    }

    private void OnCanceled(object sender, EventArgs e) {
      // Null-conditional because a cancel can arrive without an active drag.
      _transformer?.CompleteTransform(cancel: true);
      _transformer = null;
    }

    private void SetCursor([NotNull] Func<BoardSettings, Cursor> getCursor) {
      if (getCursor == null) {
        throw new ArgumentNullException(nameof(getCursor));
      }
      //为了防止手写笔成拖动工具，加这1条
      if (!_isCursorEnabled || Stylus.CurrentStylusDevice != null) {
        return;
      }
      var slide = CurrentSlide; 
      var settings = slide.Settings();
      // Without board settings there is no cursor to pick, so the cursor stays unchanged.
      if (settings == null) {
        return;
      }
      AssociatedObject.SetValue(FrameworkElement.CursorProperty, getCursor(settings));
    }

    private Transformer _transformer;

    private bool _isCursorEnabled;
  }
}
