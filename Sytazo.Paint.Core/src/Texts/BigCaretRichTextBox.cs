/*
 * Keeps the rich text box's caret at a steady on-screen width when the control is drawn scaled.
 * After each layout pass that the FrequencyLimit gate admits, it uses reflection on the selection
 * to refresh the caret and reach its private caret element. It then gives that element a
 * horizontal scale equal to the control's layout width divided by its on-screen width.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sytazo.Windows;
using Brushes = System.Windows.Media.Brushes;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using Sytazo.Windows.Controls;
using System.Reflection;

namespace Sytazo.Paint.Texts
{
    /// <summary>
    /// 通过嵌入RichTextBox以实现RichTextBox操作的优化封装
    /// </summary>
    internal class BigCaretRichTextBox : RichTextBox
    {
        private readonly FrequencyLimit _frequency = new FrequencyLimit(2);

        public BigCaretRichTextBox()
        {
            LayoutUpdated += OnLayoutUpdated;
        }

        private void OnLayoutUpdated(object sender, EventArgs eventArgs)
        {
            if (!_frequency.TryCount()) return;

            Selection.GetType()
                .GetMethod("System.Windows.Documents.ITextSelection.UpdateCaretAndHighlight",
                    BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Selection, null);
            var caretElement = Selection.GetType()
                .GetProperty("CaretElement", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(Selection, null);
            if (caretElement == null) return;
            var caret = caretElement.GetType()
                .GetField("_caretElement", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(caretElement) as UIElement;
            if (caret == null) return;
            if (!IsLoaded) return;

            // PointToScreen throws when the visual has no presentation source, so this check must
            // come before it.
            if (PresentationSource.FromVisual(this) == null) return;

            var point1 = this.PointToScreen(new Point());
            var point2 = this.PointToScreen(new Point(ActualWidth, 0d));
            var screenLength = (point1 - point2).Length;
            // Example: an ActualWidth of 200 shown across 400 screen pixels gives 0.5, which
            // halves the caret's width so that the doubling on screen cancels out.
            var scale = new ScaleTransform(this.ActualWidth / screenLength, 1);
            caret.RenderTransform = scale;
        }
    }
}
