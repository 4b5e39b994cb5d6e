/*
 * Pointer callbacks an extension character receives from the editor: down, move, up, hover,
 * entered and exited. Exit uses its own argument type.
 */
namespace Sytazo.Windows.TextEditorPlus.Extensions.ExtensionalCharInput
{
    public interface IInputInteropExtensionalChar
    {
        void PointerDown(TextEditorInputEventArgs args);

        void PointerMove(TextEditorInputEventArgs args);

        void PointerUp(TextEditorInputEventArgs args);

        void PointerHover(TextEditorInputEventArgs args);

        void PointerEntered(TextEditorInputEventArgs args);

        void PointerExited(TextEditorPointerExitedEventArgs args);
    }
}
