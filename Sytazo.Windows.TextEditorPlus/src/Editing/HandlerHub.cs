/*
 * Builds mouse, keyboard and command handlers for one text area.
 */
namespace Sytazo.Windows.TextEditorPlus.Editing
{
    internal static class HandlerHub
    {
        internal static void Attach(TextArea textArea)
        {
            // The handlers aren't stored here, so only what their constructors do to textArea
            // lasts.
            new MouseHandler(textArea);
            new KeyboardHandler(textArea);
            new CommandHandler(textArea);
        }
    }
}
