using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using Sytazo.EasiNote.Foundation.Services;
using Sytazo.EasiNote.Utils;
using Sytazo.Paint;
using Sytazo.Paint.Framework;

namespace Sytazo.Start
{
    /// <summary>
    /// The main window: it hosts the whiteboard and the tool container, and binds the program's commands and the
    /// standard Save command.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            // Created here, so that this assembly is on the call stack when the board collects its initializers.
            Board = new Board();
            Host.Children.Insert(0, Board);
            ServiceManager.Initialize(Board);
            ServiceManager.ToolContainerService.PanelHost = PanelHost;
            ServiceManager.ToolContainerService.UtilitiesHost = UtilitiesHost;

            CommandBindings.Add(new CommandBinding(AppCommands.Forward, (s, e) => ServiceManager.BoardService.GoToNextSlideSmartly()));
            CommandBindings.Add(new CommandBinding(AppCommands.Backward, (s, e) => ServiceManager.BoardService.GoToPreviousSlideSmartly()));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Save, (s, e) => Save()));
        }

        public Board Board { get; }

        public BoardDocument Document { get; } = new BoardDocument();

        /// <summary>
        /// Saves the board to its document, or to a file chosen here when it has none yet.
        /// </summary>
        private void Save()
        {
            var fileName = Document.FileName;
            if (fileName == null)
            {
                var dialog = new SaveFileDialog();
                if (dialog.ShowDialog(this) != true)
                {
                    return;
                }
                fileName = dialog.FileName;
            }
            Document.SaveAs(Board, fileName);
        }
    }
}
