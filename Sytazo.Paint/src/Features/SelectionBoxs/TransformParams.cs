/*
 * Holds optional switches for what a selection box allows and how its frame line is drawn. Any
 * switch can be left null.
 */
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    public class TransformParams
    {
        public bool? CanTranslate { get; set; }

        public bool? CanScale { get; set; }

        public bool? CanRotate { get; set; }

        public bool? CanManupulation { get; set; }

        public bool? CanDisplayFrameLine { get; set; }

        public bool? IsFrameLineDotted { get; set; }
    }
}
