/*
 * Ink stroke stored under the Ink contract. The constructor presets the stroke kind to
 * HardPenStroke, and the class adds a stylus tip matrix and a curve-fitting flag.
 */
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint
{
    [SaveInfoContract("Ink")]
    public class HardPenInkSaveInfo : InkSaveInfo
    {
        public HardPenInkSaveInfo()
        {
            Type = "HardPenStroke";
        }

        [SaveInfoMember("StylusTipTransform")]
        public Matrix StylusTipTransform { get; set; }

        [SaveInfoMember("FitToCurve")]
        public bool FitToCurve { get; set; }
    }
}
