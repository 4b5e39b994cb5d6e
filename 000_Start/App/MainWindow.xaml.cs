using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using Sytazo.EasiNote.Foundation.Services;
using Sytazo.EasiNote.Utils;
using Sytazo.Paint;
using Sytazo.Paint.FourSidesInfraredBlackboardSDK;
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
            // Two adorner layers of the board's own: 027's coordinate system puts its handles two layers above its nearest.
            Host.Children.Insert(0, new System.Windows.Documents.AdornerDecorator { Child = new System.Windows.Documents.AdornerDecorator { Child = Board } });
            ServiceManager.Initialize(Board);
            ServiceManager.ToolContainerService.PanelHost = PanelHost;
            ServiceManager.ToolContainerService.UtilitiesHost = UtilitiesHost;

            CommandBindings.Add(new CommandBinding(AppCommands.Forward, (s, e) => ServiceManager.BoardService.GoToNextSlideSmartly()));
            CommandBindings.Add(new CommandBinding(AppCommands.Backward, (s, e) => ServiceManager.BoardService.GoToPreviousSlideSmartly()));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Save, (s, e) => Save()));
        }

        public Board Board { get; }

        public BoardDocument Document { get; } = new BoardDocument();

        private FourSidesInfraredBlackboardInputDataSource _blackboardSource;

        private MCUConnector _connector;

        /// <summary>
        /// The four-sides infrared blackboard's panels write on the board, when its controller is present. Called
        /// once any document is open: the input source reads the slide size once.
        /// </summary>
        public void StartBlackboard()
        {
            var blackboard = new Blackboard(Board);
            var filter = new BlackboardFilter(blackboard);
            Board.AddFilter(filter);
            var source = _blackboardSource = new FourSidesInfraredBlackboardInputDataSource(blackboard, filter);
            Board.Controller.AddDataSource(source);
            source.Start();
            _connector = new MCUConnector();
            _connector.Touch += (s, e) => source.OnTouch(e);
            if (!_connector.Start(MCUVersion.V2))
            {
                _connector.Start(MCUVersion.V1);
            }
        }

        /// <summary>
        /// Releases the blackboard contacts still held down.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            _blackboardSource?.Stop();
            base.OnClosed(e);
        }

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
