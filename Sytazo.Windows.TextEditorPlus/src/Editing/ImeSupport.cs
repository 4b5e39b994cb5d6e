/*
 * Keeps the input method's composition window next to the caret. The constructor enables input
 * methods on the text area. It then calls UpdateCompositionWindow when the area gets keyboard
 * focus, and when the caret bounds change while the area is focused. The update maps the caret's
 * bottom-left corner into the device pixels of the hosting window and passes that point to imm32
 * through a COMPOSITIONFORM, fetching and releasing the window's input context around the call.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace Sytazo.Windows.TextEditorPlus.Editing
{
    /// <summary>
    /// 输入法支持：文本区域获得焦点或光标移动时，把输入法的组字窗口放到光标处
    /// </summary>
    internal class ImeSupport
    {
        private readonly TextArea _textArea;

        internal ImeSupport(TextArea textArea)
        {
            _textArea = textArea;
            InputMethod.SetIsInputMethodEnabled(textArea, true);
            textArea.GotKeyboardFocus += (sender, args) => UpdateCompositionWindow();
            // Caret moves in an unfocused area are ignored, so another focused control's
            // composition window is not moved.
            textArea.DocumentManager.CaretInfo.BoundsChanged += (sender, args) =>
            {
                if (_textArea.IsKeyboardFocused)
                {
                    UpdateCompositionWindow();
                }
            };
        }

        private void UpdateCompositionWindow()
        {
            // Stops when the area is not hosted in an HwndSource or is not under its root visual,
            // because TransformToAncestor below needs that ancestor relation.
            if (!(PresentationSource.FromVisual(_textArea) is HwndSource source) || source.RootVisual == null
                || !_textArea.IsDescendantOf(source.RootVisual))
            {
                return;
            }

            // A zero context means the window has no input context, so there is nothing to
            // position.
            var context = ImmGetContext(source.Handle);
            if (context == IntPtr.Zero)
            {
                return;
            }

            // The context taken by ImmGetContext is released in finally, even if a transform
            // throws.
            try
            {
                var caretBounds = _textArea.DocumentManager.CaretInfo.Bounds;
                // The bottom-left corner places the composition window at the caret's lower edge
                // instead of over the caret.
                var point = _textArea.TransformToAncestor(source.RootVisual).Transform(caretBounds.BottomLeft);
                // Converts device-independent units to pixels. For example, at 150% scaling the
                // point (100, 20) becomes (150, 30). The cast below then truncates any fraction.
                point = source.CompositionTarget.TransformToDevice.Transform(point);
                var form = new CompositionForm
                {
                    dwStyle = CfsPoint,
                    ptCurrentPos = new NativePoint { x = (int) point.X, y = (int) point.Y }
                };
                ImmSetCompositionWindow(context, ref form);
            }
            finally
            {
                ImmReleaseContext(source.Handle, context);
            }
        }

        /// <summary>
        /// This style tells the input method to use ptCurrentPos alone, so rcArea stays zeroed.
        /// </summary>
        private const int CfsPoint = 0x0002;

        [StructLayout(LayoutKind.Sequential)]
        private struct NativePoint
        {
            public int x;
            public int y;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct NativeRect
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// Sequential layout with the fields in this order matches the native COMPOSITIONFORM that
        /// ImmSetCompositionWindow reads through the ref parameter.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct CompositionForm
        {
            public int dwStyle;
            public NativePoint ptCurrentPos;
            public NativeRect rcArea;
        }

        [DllImport("imm32.dll")]
        private static extern IntPtr ImmGetContext(IntPtr hWnd);

        [DllImport("imm32.dll")]
        private static extern bool ImmReleaseContext(IntPtr hWnd, IntPtr hImc);

        [DllImport("imm32.dll")]
        private static extern bool ImmSetCompositionWindow(IntPtr hImc, ref CompositionForm form);
    }
}
