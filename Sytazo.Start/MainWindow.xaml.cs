using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using Sytazo.EasiNote.Foundation.Services;
using Sytazo.EasiNote.Utils;
using Sytazo.Paint;
using Sytazo.Paint.Animation.Effects.Animations;
using Sytazo.Paint.Features;
using Sytazo.Paint.FourSidesInfraredBlackboardSDK;
using Sytazo.Paint.Framework;

namespace Sytazo.Start
{
    /// <summary>
    /// The main window: it hosts the whiteboard and the tool container, and binds the program's commands and the
    /// standard Save, Undo, Redo and Delete commands. The board writes with the soft pen from the start, zooms with
    /// the wheel and two fingers, shows alignment lines and elements' own menus, and plays slide transitions and
    /// animations.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            // Created here, so that this assembly is on the call stack when the board collects its initializers.
            Board = new Board();
            // Two adorner layers of the board's own: Sytazo.EasiNote.FunctionDraw's coordinate system puts its handles two layers above its nearest.
            Host.Children.Insert(0, new System.Windows.Documents.AdornerDecorator { Child = new System.Windows.Documents.AdornerDecorator { Child = Board } });
            ServiceManager.Initialize(Board);
            ServiceManager.ToolContainerService.PanelHost = PanelHost;
            ServiceManager.ToolContainerService.UtilitiesHost = UtilitiesHost;

            CommandBindings.Add(new CommandBinding(AppCommands.Forward, (s, e) => Forward()));
            CommandBindings.Add(new CommandBinding(AppCommands.Backward, (s, e) => ServiceManager.BoardService.GoToPreviousSlideSmartly()));
            InputBindings.Add(new KeyBinding(AppCommands.Forward, Key.PageDown, ModifierKeys.None));
            InputBindings.Add(new KeyBinding(AppCommands.Backward, Key.PageUp, ModifierKeys.None));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Save, (s, e) => Save()));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Undo, (s, e) => Board.UndoRedoProvider.Undo(),
                (s, e) => e.CanExecute = Board.UndoRedoProvider.CanUndo));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Redo, (s, e) => Board.UndoRedoProvider.Redo(),
                (s, e) => e.CanExecute = Board.UndoRedoProvider.CanRedo));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete,
                (s, e) => ServiceManager.BoardService.RemoveElementsSmartly(ServiceManager.BoardService.GetReadOnlySelectedElements().ToArray()),
                (s, e) => e.CanExecute = ServiceManager.BoardService.GetReadOnlySelectedElements().Count > 0));

            // Ctrl+wheel zooms through the levels BoardWheelZoomer's notes name (100% to 500%), the wheel scrolls;
            // two fingers pan and zoom.
            new BoardWheelZoomer(Board, new[] { 1d, 2, 3, 4, 5 }).Start();
            Board.AddFilter(new ManipulationGestureFilter());
            // Moving and resizing snap to, and show, the lines of the other elements, the slide's centre and edges,
            // the other elements' sizes, the element's own aspect ratio, and the edges and faces of 3D elements.
            AlignmentEngine.Get(Board).Aligners.AddRange(new AlignerBase[]
            {
                new ElementAligner(), new SlideCenterAligner(), new SlideGridAligner(), new ElementSizeAligner(),
                new SelfSizeAligner(), new Element3DEdgeAligner(), new Element3DPlaneAligner(),
            });
            // A right click or a long press opens the menu of an element that carries one (e.g. Sytazo.Paint.Table's TableContextMenu);
            // Sytazo.Paint's default provider gives none for the board or a plain selection.
            Board.AddFilter(new BoardContextMenuFilter());
            _transitions = new SlideTransitionPlayer(Board);
            Board.CurrentSlideChanged += OnCurrentSlideChanged;

            // A pen mode takes up the board's input layer, which is there once the board is loaded.
            void StartWriting(object sender, RoutedEventArgs e)
            {
                Board.Loaded -= StartWriting;
                Board.Mode = PenUtilities.SoftPen;
            }
            Board.Loaded += StartWriting;
        }

        public Board Board { get; }

        public BoardDocument Document { get; } = new BoardDocument();

        private FourSidesInfraredBlackboardInputDataSource _blackboardSource;

        private MCUConnector _connector;

        private readonly SlideTransitionPlayer _transitions;

        /// <summary>
        /// The current slide's animations, once Forward has begun playing them.
        /// </summary>
        private SlideAnimationPlayer _animations;

        /// <summary>
        /// Forward plays the current slide's animations a step at a time (its elements that appear start hidden),
        /// then goes to the next slide.
        /// </summary>
        private void Forward()
        {
            if (_animations?.Slide != Board.CurrentSlide)
            {
                _animations = new SlideAnimationPlayer(Board.CurrentSlide);
                _animations.PreparePlaying();
            }
            if (!_animations.PlayNext())
            {
                ServiceManager.BoardService.GoToNextSlideSmartly();
            }
        }

        /// <summary>
        /// The slide left shows all its elements again, and the new slide comes in with its transition.
        /// </summary>
        private void OnCurrentSlideChanged(object sender, RoutedPropertyChangedEventArgs<Slide> e)
        {
            if (_animations != null && _animations.Slide != e.NewValue)
            {
                _animations.ExitPlaying();
                _animations = null;
            }
            // Not when the old slide has left the board (a document opened in its place).
            if (e.OldValue != e.NewValue && Board.Slides.Contains(e.OldValue))
            {
                _transitions.FireTransition(e.OldValue, e.NewValue);
            }
        }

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
