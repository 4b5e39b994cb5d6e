/*
 * No-op tip pressure provider. It reports zero tip points and a multiplier of 1 for every index,
 * so both conversions return their input: 0.4 stays 0.4 either way.
 */
namespace Sytazo.Paint.Inks.ArtWritingModes
{
    internal class DefaultDynamicInkTipPressureFactorProvider : IArtDynamicInkTipPressureFactorProvider
    {
        public int TipPressureCount => 0;

        public float GetMultiplicationFactor(int index)
        {
            return 1f;
        }

        public float GetPressureFactor(int index, float originPressureFactor)
        {
            return originPressureFactor * this.GetMultiplicationFactor(index);
        }

        public float GetOriginFactor(int index, float currentPressureFactor)
        {
            return currentPressureFactor / this.GetMultiplicationFactor(index);
        }
    }
}
