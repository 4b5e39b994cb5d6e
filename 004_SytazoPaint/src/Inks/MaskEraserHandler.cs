/*
 * Erases by moving an EraserMask texture over the slide instead of hit-testing strokes. Each
 * section builds a fresh mask, EraseCore moves it to every point at EraserSize, and section end
 * keeps the mask's undo operation when there is one. Completion returns those operations combined,
 * or null when there are none.
 */
using System.Collections.Generic;
using System.Linq;
using Sytazo.IO;
using Sytazo.Paint;
using Sytazo.Paint.Inks;
using System.Windows;
using Sytazo.Windows.Media.Draw;
using Sytazo.Documents;
using Sytazo.Paint.Operations;
using Sytazo.Paint.Utils;

namespace Sytazo.Paint.Inks
{
    internal class MaskEraserHandler : EraserHandler
    {
        private readonly Slide _currentSlide;
        private List<IOperation> _operations = new List<IOperation>();
        private EraserMask _mask;

        public MaskEraserHandler(Slide slide)
        {
            _currentSlide = slide;
        }

        public override void OnErasingSectionStarted(Point point)
        {
            _mask = new EraserMask(_currentSlide);
        }

        public override void OnErasingSectionCompleted()
        {
            var operation = _mask.CreateUndoRedo();
            if (operation != null)
            {
                _operations.Add(operation);
            }
        }

        /// <summary>
        /// OnErasingSectionStarted must run first, or _mask is null.
        /// </summary>
        public override void EraseCore(IList<Point> points)
        {
            foreach (Point p in points)
            {
                _mask.MoveTexture(p, EraserSize);
            }
        }

        public override IOperation OnErasingCompleted()
        {
            if (_operations.Any())
            {
                return new CombinationOperation(_operations);
            }

            return null;
        }
    }
}
