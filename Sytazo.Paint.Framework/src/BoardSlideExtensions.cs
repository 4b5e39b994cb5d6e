using System.Windows;
using Sytazo.Documents;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Reaches the services of the board that holds a slide.
    /// </summary>
    public static class BoardSlideExtensions
    {
        public static IUndoRedoProvider GetUndoRedoProvider(this Slide slide) => Board.GetUndoRedoProvider(slide);

        public static UIElement GetRenderSource(this Slide slide) => Board.GetRenderSource(slide);
    }
}
