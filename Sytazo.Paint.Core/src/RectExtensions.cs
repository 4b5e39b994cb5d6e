/*
 * Cuts a rectangle into a 3x3 grid around an inner rectangle. The column edges are source.Left,
 * split.Left, split.Right and source.Right, and the rows follow the same pattern vertically. Cell
 * [1,1] equals `split`, and `OnRender` uses the grid for nine-patch drawing.
 */
using System.Windows;

namespace Sytazo.Paint
{
    internal static class RectExtensions
    {
        internal static Rect[,] Split(this Rect source, Rect split)
        {
            var horizontal = new []
            {
                source.Left, split.Left,
                split.Right, source.Right
            };

            var vertical = new []
            {
                source.Top, split.Top,
                split.Bottom, source.Bottom
            };

            var dest = new Rect[3, 3];

            for (var x = 0; x < 3; x++)
            {
                for (var y = 0; y < 3; y++)
                {
                    var width = horizontal[x + 1] - horizontal[x];
                    var height = vertical[y + 1] - vertical[y];
                    
                    // A zero or negative span becomes `Rect.Empty`. For example, when split.Left
                    // equals source.Left the left column has no width.
                    if (width <= 0.0 || height <= 0.0)
                    {
                        dest[x, y] = Rect.Empty;
                        continue;
                    }

                    dest[x, y] = new Rect(horizontal[x], vertical[y], width, height);
                }
            }

            return dest;
        }
    }
}
