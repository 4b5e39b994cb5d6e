/*
 * Bundles the art-pen options kept in board settings: a tip pressure provider, a stroke pressure
 * converter, seamless-writing settings and a force-pressure switch. The defaults are providers
 * that leave pressure unchanged, a fresh SeamlessWritingSettings and false. Every setter stores
 * its value as given, null included, with no check.
 */
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Inks.ArtWritingModes
{
    public class ArtPenBoardSettings : BoardSettings
    {
        public IArtDynamicInkTipPressureFactorProvider TipPressureFactorProvider
        {
            get => this.m_tipPressureFactorProvider;
            set => this.m_tipPressureFactorProvider = value;
        }

        /// <summary>
        /// The default provider reports no tip points and a factor of 1 for every index, so tip
        /// pressure passes through unchanged.
        /// </summary>
        private IArtDynamicInkTipPressureFactorProvider m_tipPressureFactorProvider =
            new DefaultDynamicInkTipPressureFactorProvider();

        public IArtInkStrokePressureFactorConverter StrokePressureFactorConverter
        {
            get => this.m_strokePressureFactorConverter;
            set => this.m_strokePressureFactorConverter = value;
        }

        private IArtInkStrokePressureFactorConverter m_strokePressureFactorConverter =
            new DefaultArtPressureFactorConverter();

        public SeamlessWritingSettings SeamlessWritingSettings
        {
            get => this.m_seamlessWritingSettings;
            set => this.m_seamlessWritingSettings = value;
        }

        private SeamlessWritingSettings m_seamlessWritingSettings = new SeamlessWritingSettings();

        public bool EnableForcePressure
        {
            get => this.m_enableForcePressure;
            set => this.m_enableForcePressure = value;
        }

        private bool m_enableForcePressure = false;
    }
}
