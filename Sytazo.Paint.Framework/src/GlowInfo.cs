/*
 * Holds a glow's colour, opacity and blur radius. The setters are private, so values come only
 * from GetGlowInfoFromSaveInfo, and GetSaveInfo writes them back into the storage type. The colour
 * is converted by explicit casts in both directions.
 */
using System.Runtime.CompilerServices;

namespace Sytazo.Paint.Framework
{
    using System.Windows.Media;

    public class GlowInfo
    {
        private double opacity;
        private double blurRadius;
        private Color color;

        /// <summary>
        /// Each value is read once from the save info into a new instance; the colour goes through
        /// the explicit conversion to the media Color.
        /// </summary>
        public static GlowInfo GetGlowInfoFromSaveInfo(GlowSaveInfo saveInfo)
        {
            GlowInfo info = new GlowInfo();
            info.BlurRadius = saveInfo.BlurRadius;
            info.Color = (Color)saveInfo.Color;
            info.Opacity = saveInfo.Opacity;
            return info;
        }

        /// <summary>
        /// The reverse conversion, building a new save info from the current values.
        /// </summary>
        public GlowSaveInfo GetSaveInfo()
        {
            GlowSaveInfo info = new GlowSaveInfo();
            info.BlurRadius = this.BlurRadius;
            info.Color = (Sytazo.Storage.Standard.Color)this.Color;
            info.Opacity = this.Opacity;
            return info;
        }

        public double Opacity
        {
            get
            {
                return this.opacity;
            }
            private set
            {
                this.opacity = value;
            }
        }

        public double BlurRadius
        {
            get
            {
                return this.blurRadius;
            }
            private set
            {
                this.blurRadius = value;
            }
        }

        public Color Color
        {
            get
            {
                return this.color;
            }
            private set
            {
                this.color = value;
            }
        }
    }
}
