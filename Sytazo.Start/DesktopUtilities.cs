using System;
using System.Windows.Input;
using Sytazo.EasiNote.Foundation.Attributes;
using Sytazo.EasiNote.Foundation.Interface;
using Sytazo.Paint.DesktopMode;

namespace Sytazo.Start
{
    /// <summary>
    /// "Desktop": Sytazo.Paint's transparent board over the desktop, writing or erasing. While it is open, Ctrl+Z and Ctrl+Y
    /// undo and redo its ink and Escape closes it.
    /// </summary>
    [UtilitiesExport(typeof(DesktopUtilities), Type = UtilitiesType.Painting)]
    public class DesktopUtilities : UtilitiesBase
    {
        private DesktopBoardWindow _window;

        protected override void OnStartUp()
        {
            BoardTools.ShowMenu(new (string, Action)[]
            {
                (nameof(DesktopBoardWindow) + "." + nameof(DesktopBoardWindow.GotoInk), () => Open().GotoInk()),
                (nameof(DesktopBoardWindow) + "." + nameof(DesktopBoardWindow.GotoEraser), () => Open().GotoEraser()),
            });
        }

        /// <summary>
        /// The open window, or a new one shown when there is none (a closed window does not show again).
        /// </summary>
        private DesktopBoardWindow Open()
        {
            if (_window == null || _window.IsClosing)
            {
                _window = new DesktopBoardWindow();
                _window.PreviewKeyDown += OnKeyDown;
                _window.Show();
            }
            return _window;
        }

        private static void OnKeyDown(object sender, KeyEventArgs e)
        {
            var window = (DesktopBoardWindow)sender;
            if (e.Key == Key.Escape)
            {
                window.Close();
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Z)
            {
                window.Undo();
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Y)
            {
                window.Redo();
            }
            else
            {
                return;
            }
            e.Handled = true;
        }
    }
}
