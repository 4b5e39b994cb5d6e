/*
 * Shared saved form for ink strokes: stroke kind, color, thickness and stylus points on top of the
 * element data.
 */
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint
{
    public abstract class InkSaveInfo : ElementSaveInfo
    {
        [SaveInfoMember("InkType")] 
        public string Type { get; protected set; }

        [SaveInfoMember("ForegroundColor")]
        public Color Foreground { get; set; }

        [SaveInfoMember("Thickness")]
        public double Thickness { get; set; }

        [SaveInfoMember("Points")]
        public StylusPointArray Points { get; set; }

        /// <summary>
        /// Lets code in this assembly change the stroke kind, which otherwise only subclasses can
        /// set.
        /// </summary>
        internal void SetType(string type)
        {
            Type = type;
        }
    }
}
