/*
 * Declares a fixed set of routed commands as shared static fields: one RoutedCommand per field,
 * each named after its field through nameof and owned by SetFormatCommands. No gestures or
 * handlers are attached here. A command only acts where a CommandBinding for that exact instance
 * is registered. Because the fields are static, every editor in the process receives the same
 * instances.
 */
using System.Windows.Input;

namespace Sytazo.Windows.TextEditorPlus.Editing
{
    /// <summary>
    /// 文本框的格式和光标命令，由 CommandHandler 和 KeyboardHandler 绑定到文本区域
    /// </summary>
    public static class SetFormatCommands
    {
        /// <summary>
        /// Each name comes from nameof, so renaming a field also changes the RoutedCommand.Name
        /// seen at run time. Command bindings match by instance, not by name.
        /// </summary>
        public static readonly RoutedCommand AddHyperlinkCommand = new RoutedCommand(nameof(AddHyperlinkCommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand AlignBottomCommand = new RoutedCommand(nameof(AlignBottomCommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand AlignMiddleCommand = new RoutedCommand(nameof(AlignMiddleCommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand AlignTopCommand = new RoutedCommand(nameof(AlignTopCommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand ApplyFormatPainterCommand = new RoutedCommand(nameof(ApplyFormatPainterCommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand AttachingEnterCommand = new RoutedCommand(nameof(AttachingEnterCommand), typeof(SetFormatCommands));
        /// <summary>
        /// Control, ControlShift, Move and Shift each form a set of four direction commands (Down,
        /// Left, Right, Up). They are separate instances, so a binding for one never receives
        /// another.
        /// </summary>
        public static readonly RoutedCommand ControlDownCommand = new RoutedCommand(nameof(ControlDownCommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand ControlLeftCommand = new RoutedCommand(nameof(ControlLeftCommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand ControlRightCommand = new RoutedCommand(nameof(ControlRightCommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand ControlShiftDownCommand = new RoutedCommand(nameof(ControlShiftDownCommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand ControlShiftLeftCommand = new RoutedCommand(nameof(ControlShiftLeftCommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand ControlShiftRightCommand = new RoutedCommand(nameof(ControlShiftRightCommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand ControlShiftUpommand = new RoutedCommand(nameof(ControlShiftUpommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand ControlUpommand = new RoutedCommand(nameof(ControlUpommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand EditHyperlinkCommand = new RoutedCommand(nameof(EditHyperlinkCommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand MarkerCommand = new RoutedCommand(nameof(MarkerCommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand MoveDownCommand = new RoutedCommand(nameof(MoveDownCommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand MoveLeftCommand = new RoutedCommand(nameof(MoveLeftCommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand MoveRightCommand = new RoutedCommand(nameof(MoveRightCommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand MoveUpCommand = new RoutedCommand(nameof(MoveUpCommand), typeof(SetFormatCommands));
        /// <summary>
        /// This is a separate instance from ApplicationCommands.Paste, so bindings for the standard
        /// paste command do not handle it.
        /// </summary>
        public static readonly RoutedCommand PastePlainTextCommand = new RoutedCommand(nameof(PastePlainTextCommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand RaiseHyperlinkCommand = new RoutedCommand(nameof(RaiseHyperlinkCommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand RemoveHyperlinkCommand = new RoutedCommand(nameof(RemoveHyperlinkCommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand ResetCommand = new RoutedCommand(nameof(ResetCommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand SetDirectionCommand = new RoutedCommand(nameof(SetDirectionCommand), typeof(SetFormatCommands));
        /// <summary>
        /// A RoutedCommand stores no value, so a font name, size, colour or spacing reaches a
        /// handler only through the parameter passed to Execute.
        /// </summary>
        public static readonly RoutedCommand SetFontNameCommand = new RoutedCommand(nameof(SetFontNameCommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand SetFontSizeCommand = new RoutedCommand(nameof(SetFontSizeCommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand SetForegroundCommand = new RoutedCommand(nameof(SetForegroundCommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand SetLineSpaceCommand = new RoutedCommand(nameof(SetLineSpaceCommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand SetParagraphSpaceAfterCommand = new RoutedCommand(nameof(SetParagraphSpaceAfterCommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand SetParagraphSpaceBeforeCommand = new RoutedCommand(nameof(SetParagraphSpaceBeforeCommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand SetTextArrangingTypeCommand = new RoutedCommand(nameof(SetTextArrangingTypeCommand), typeof(SetFormatCommands));
        /// <summary>
        /// Each command's InputGestures collection starts empty. Adding a gesture to one of these
        /// shared instances affects every editor that binds it.
        /// </summary>
        public static readonly RoutedCommand ShiftDownCommand = new RoutedCommand(nameof(ShiftDownCommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand ShiftLeftCommand = new RoutedCommand(nameof(ShiftLeftCommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand ShiftRightCommand = new RoutedCommand(nameof(ShiftRightCommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand ShiftUpommand = new RoutedCommand(nameof(ShiftUpommand), typeof(SetFormatCommands));
        public static readonly RoutedCommand TextEffectsCommand = new RoutedCommand(nameof(TextEffectsCommand), typeof(SetFormatCommands));
    }
}
