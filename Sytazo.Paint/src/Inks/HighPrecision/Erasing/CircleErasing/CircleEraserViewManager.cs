/*
 * Keeps one CircleEraserView on a slide's utilities so that it follows the eraser touch.
 * AddToSlide creates and places a new view; MoveEraserVisual sizes it to a square of the touch
 * width centered on the touch position; RemoveEraserView takes it off the slide.
 */
using System.Collections.Immutable;
using System.Windows;
using System.Windows.Controls;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Media;

namespace Sytazo.Paint.Inks.HighPrecision.Erasing.CircleErasing
{
    internal class CircleEraserViewManager
    {
        private readonly Slide _currentSlide;
        private readonly EraserSettings _eraserSettings;
        private CircleEraserView _eraserView;

        public CircleEraserViewManager(Slide currentSlide, EraserSettings eraserSettings)
        {
            this._currentSlide = currentSlide;
            this._eraserSettings = eraserSettings;
        }

        public Slide CurrentSlide => _currentSlide;

        public EraserSettings EraserSettings => _eraserSettings;

        public CircleEraserView EraserView
        {
            get { return _eraserView; }
            set { _eraserView = value; }
        }

        public void AddToSlide(EraserTouchEventArgs eraserTouchEventArgs)
        {
            EraserView = new CircleEraserView();
            // The view is positioned before it is added to the slide.
            MoveEraserVisual(eraserTouchEventArgs);
            CurrentSlide.AddUtilities(EraserView);
        }

        public void MoveEraserVisual(in EraserTouchEventArgs eraserTouchEventArgs)
        {
            // If there is no view yet, AddToSlide creates one; that call runs this method again
            // with the new view, and the lines below then set the same values once more.
            if (null == EraserView)
            {
                AddToSlide(eraserTouchEventArgs);
            }
            // Both sides use Width, so the view is always square.
            EraserView.Width = eraserTouchEventArgs.Width;
            EraserView.Height = eraserTouchEventArgs.Width;
            // Centers the view on the touch: Position (100, 50) with Width 40 gives X = 80 and Y =
            // 30.
            var topLeft = eraserTouchEventArgs.Position.X - eraserTouchEventArgs.Width / 2d;
            var topRight = eraserTouchEventArgs.Position.Y - eraserTouchEventArgs.Width / 2d;
            EraserView.X = topLeft;
            EraserView.Y = topRight;
        }

        public void RemoveEraserView()
        {
            CurrentSlide.RemoveUtilities(EraserView);
        }
    }
}
