/*
 * Base for aligners that work out how far the bounds of the elements being moved must shift,
 * horizontally and vertically, to line up. Callers first run Prepair, which checks its arguments
 * and sets AlignThreshold from the slide's setting and the board's content scale. It then hands
 * off to PrepairCore for subclass setup, after which Align is called with bounds and, in one
 * overload, a point. The base Align overloads return results built from default SingleAlignResult
 * values.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint
{
    /// <summary>
    /// 操作元素, 将水平和垂直对齐后的距离返回
    /// </summary>
    public abstract class AlignerBase
    {
        protected const double AlignTolerance = 0.0625;

        protected internal double AlignThreshold { get; internal set; }

        public void Prepair([NotNull] Slide slide, [NotNull] ICollection<Element> staticElements, [NotNull] ICollection<Element> operatingElements)
        {
            if (slide == null)
            {
                throw new ArgumentNullException(nameof(slide));
            }

            if (staticElements == null)
            {
                throw new ArgumentNullException(nameof(staticElements));
            }

            if (operatingElements == null)
            {
                throw new ArgumentNullException(nameof(operatingElements));
            }
            // The setting is divided by the content scale; e.g. a setting of 8 at scale 2 gives a
            // threshold of 4.
            this.AlignThreshold = slide.Settings().AlignThreshold / Board.GetContentScale(slide);
            this.PrepairCore(slide, staticElements, operatingElements);
        }

        protected virtual void PrepairCore([NotNull] Slide slide, [NotNull] ICollection<Element> staticElements, [NotNull] ICollection<Element> operatingElements)
        {
        }

        public virtual AlignResult Align(Rect bounds, Point point)
        {
            return new AlignResult(new SingleAlignResult(), new SingleAlignResult());
        }

        public virtual AlignResult Align(Rect bounds)
        {
            return new AlignResult(new SingleAlignResult(), new SingleAlignResult());
        }

        protected static double RoundAbs(double left, double right)
        {
            // Absolute gap rounded to two decimals; e.g. 3.456 and 1 give 2.46.
            return Math.Round(Math.Abs(left - right), 2);
        }
    }
}
