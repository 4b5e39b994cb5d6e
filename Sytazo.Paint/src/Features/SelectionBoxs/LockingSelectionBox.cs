/*
 * Builds a fixed, non-interactive selection box: a red one-pixel frame with four white-filled,
 * red-outlined handles, one at each corner. Everything is created once in the constructor, and no
 * handle gets a transform behavior or a mouse handler.
 */
using System.Windows.Media;
using System.Windows.Shapes;
using Sytazo.Paint.Framework.SelectionBoxs;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    public class LockingSelectionBox : SelectionBoxBase
    {
        public LockingSelectionBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The children are added once and nothing here changes them afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            Children.Add(GetFrameLine());
            Children.Add(GetLeftTopCorner());
            Children.Add(GetRightTopCorner());
            Children.Add(GetLeftBottomCorner());
            Children.Add(GetRightBottomCorner());
        }

        private Rectangle GetFrameLine()
        {
            // Brushes.Red is a shared frozen brush, so every instance of this box uses the same
            // stroke brush.
            return new Rectangle { StrokeThickness = 1, Stroke = Brushes.Red };
        }

        private SelectionBoxCorner GetLeftTopCorner()
        {
            // The four corner getters differ only in the alignment pair that places the handle
            // inside the box.
            return new SelectionBoxCorner
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Fill = Brushes.White,
                Stroke = Brushes.Red
            };

        }

        private SelectionBoxCorner GetRightTopCorner()
        {
            return new SelectionBoxCorner
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Fill = Brushes.White,
                Stroke = Brushes.Red
            };
        }
        
        private SelectionBoxCorner GetLeftBottomCorner()
        {
            return new SelectionBoxCorner
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Bottom,
                Fill = Brushes.White,
                Stroke = Brushes.Red
            };
        }

        private SelectionBoxCorner GetRightBottomCorner()
        {
            return new SelectionBoxCorner
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                VerticalAlignment = System.Windows.VerticalAlignment.Bottom,
                Fill = Brushes.White,
                Stroke = Brushes.Red
            };
        }
    }
}
