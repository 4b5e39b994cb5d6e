/*
 * Carries a device input event that targets an extensional char, together with the text area, the
 * document offset and optional precomputed render bounds. Position turns the device position into
 * coordinates relative to the top-left of the char's bounds. It is computed lazily on first read
 * and then cached, so layout changes after that read do not change it.
 */
using System;
using System.Windows;
using Sytazo.Windows.Input;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Editing;

namespace Sytazo.Windows.TextEditorPlus.Extensions.ExtensionalCharInput
{
    /// <summary>
    /// 扩展字符输入事件参数
    /// </summary>
    public class TextEditorInputEventArgs : EventArgs
    {
        private readonly DeviceInputEventArgs _deviceInputEventArgs;
        private readonly TextArea _textArea;
        private readonly DocumentOffset _documentOffset;
        private readonly Rect? _renderBounds;
        private readonly IInputInteropExtensionalChar? _extensionalChar;

        public TextEditorInputEventArgs(DeviceInputEventArgs deviceInputEventArgs, TextArea textArea, DocumentOffset documentOffset, Rect? renderBounds = null,
            IInputInteropExtensionalChar? extensionalChar = null)
        {
            _deviceInputEventArgs = deviceInputEventArgs;
            _textArea = textArea;
            _documentOffset = documentOffset;
            _renderBounds = renderBounds;
            _extensionalChar = extensionalChar;
            // Lazy defers the bounds lookup until Position is read, so handlers that never read it
            // skip the render manager query.
            _pointInRun = new Lazy<Point>(GetExtensionalCharPosition);
        }

        /// <summary>
        /// 相对于扩展字符的坐标
        /// </summary>
        public Point Position => _pointInRun.Value;

        public DeviceInputEventArgs DeviceInputEventArgs => _deviceInputEventArgs;

        public TextArea TextArea => _textArea;

        public DocumentOffset DocumentOffset => _documentOffset;

        public Rect? RenderBounds => _renderBounds;

        public IInputInteropExtensionalChar? ExtensionalChar => _extensionalChar;

        private Point GetExtensionalCharPosition()
        {
            var position = DeviceInputEventArgs.Position;

            // 获取扩展字符的区域
            Rect bound;
            // Bounds passed to the constructor take priority; otherwise they are looked up from
            // the render manager by document offset.
            if (RenderBounds != null)
            {
                bound = RenderBounds.Value;
            }
            else
            {
                bound = TextArea.RenderManager.GetRunBoundsByDocumentOffset(DocumentOffset);
            }


            var screenPoint = bound.TopLeft;

            // Subtracting two Points yields a Vector, hence the conversion below. Example: a
            // pointer at (120, 40) and bounds at top-left (100, 30) give (20, 10).
            var realPosition = position - screenPoint;

            return new Point(realPosition.X, realPosition.Y);
        }

        private readonly Lazy<Point> _pointInRun;
    }
}
