/*
 * Tracks one in-progress drag for a figure. Setting either endpoint redraws the figure through
 * DragDraw, but only after both endpoints have a value.
 */
namespace Sytazo.Paint.Figures
{
    public class FigureBuilder
    {
        private SlidePoint? _startPoint;
        private SlidePoint? _endPoint;

        public SlidePoint? StartPoint
        {
            get { return _startPoint; }
            set
            {
                _startPoint = value;
                UpdateFigure();
            }
        }

        public SlidePoint? EndPoint
        {
            get { return _endPoint; }
            set
            {
                _endPoint = value;
                UpdateFigure();
            }
        }

        /// <summary>
        /// Setting StartPoint alone draws nothing. The first EndPoint assignment triggers the first
        /// DragDraw, and each later assignment of either point redraws.
        /// </summary>
        private void UpdateFigure()
        {
            if (StartPoint != null && EndPoint != null)
            {
                Figure.DragDraw(StartPoint.Value, EndPoint.Value);
            }
        }

        public FigureBase Figure { get; private set; }

        public FigureBuilder(FigureBase figure)
        {
            Figure = figure;
        }
    }
}
