/*
 * Holds immutable event data for a pointer leaving an extensional char: the char, the device input
 * event behind the exit, and the text area. Unlike TextEditorInputEventArgs, it has no document
 * offset or derived position, and the char is declared non-nullable.
 */
using System;
using Sytazo.Windows.Input;
using Sytazo.Windows.TextEditorPlus.Editing;

namespace Sytazo.Windows.TextEditorPlus.Extensions.ExtensionalCharInput
{
    public class TextEditorPointerExitedEventArgs : EventArgs
    {
        private readonly IInputInteropExtensionalChar _extensionalChar;
        private readonly DeviceInputEventArgs _deviceInputEventArgs;
        private readonly TextArea _textArea;

        public TextEditorPointerExitedEventArgs(IInputInteropExtensionalChar extensionalChar, DeviceInputEventArgs deviceInputEventArgs,
            TextArea textArea)
        {
            _extensionalChar = extensionalChar;
            _deviceInputEventArgs = deviceInputEventArgs;
            _textArea = textArea;
        }

        public IInputInteropExtensionalChar ExtensionalChar => _extensionalChar;

        public DeviceInputEventArgs DeviceInputEventArgs => _deviceInputEventArgs;

        public TextArea TextArea => _textArea;
    }
}
