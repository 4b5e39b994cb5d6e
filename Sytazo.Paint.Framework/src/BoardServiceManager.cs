using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Keeps every <see cref="BoardService"/> so that the service of a board can be found from the
    /// board.
    /// </summary>
    internal static class BoardServiceManager
    {
        private static readonly List<BoardService> BoardServices = new List<BoardService>();

        public static void AddBoardService(BoardService boardService)
        {
            BoardServices.Add(boardService);
        }

        /// <summary>
        /// The service associated with the board, or null when there is none.
        /// </summary>
        public static BoardService GetBoardService(Board board)
        {
            return BoardServices.LastOrDefault(service => ReferenceEquals(service.Board, board));
        }
    }
}
