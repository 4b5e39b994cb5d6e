using Sytazo.Paint.Framework;

namespace Sytazo.EasiNote.Foundation.Services
{
    /// <summary>
    /// The program's services, for its plug-ins and panels. The board, slide and selector-frame services work over
    /// the Board of the main window, which <see cref="Initialize"/> hands in.
    /// </summary>
    public static class ServiceManager
    {
        /// <summary>
        /// The board of the main window: its slides, elements, selection, mode and undo history.
        /// </summary>
        public static IBoardService BoardService { get; private set; }

        public static SlideService SlideService { get; private set; }

        /// <summary>
        /// Set by the program's selection module, which the modules that add to the bar depend on.
        /// </summary>
        public static ISelectorFrameService SelectorFrameService { get; set; }

        public static CommandService CommandService { get; } = new CommandService();

        public static ToolContainerService ToolContainerService { get; } = new ToolContainerService();

        public static DialogService DialogService => DialogService.Current;

        public static AppPathService AppPathService { get; } = new AppPathService();

        public static AppConfigService AppConfigService { get; } = new AppConfigService();

        /// <summary>
        /// Sets the services going over the board; the board's routed events reach the board service from here on.
        /// </summary>
        public static void Initialize(Board board)
        {
            var boardService = new WhiteboardService { Board = board };
            new BoardEventHelper(board, boardService).Register();
            BoardService = boardService;
            SlideService = new SlideService(board.Slides);
        }

        /// <summary>
        /// The board service of the main window's board.
        /// </summary>
        private sealed class WhiteboardService : Sytazo.Paint.Framework.BoardService
        {
        }
    }
}
