using System.Windows;
using System.Windows.Input;
using Sytazo.EasiNote.Foundation.Services;
using Sytazo.EasiNote.Utils;
using Sytazo.Paint.Framework;

namespace Sytazo.Start
{
    /// <summary>
    /// The main window: it hosts the whiteboard and the tool container, and binds the program's commands.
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

            CommandBindings.Add(new CommandBinding(AppCommands.Forward, (s, e) => ServiceManager.BoardService.GoToNextSlide()));
            CommandBindings.Add(new CommandBinding(AppCommands.Backward, (s, e) => ServiceManager.BoardService.GoToPreviousSlide()));
        }

        public Board Board { get; }
    }
}
