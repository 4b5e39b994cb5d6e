/*
 * Ten-step tip pressure ramp: index i scales pressure by (i + 1) / 10, so index 0 gives 0.1 and
 * index 9 gives 1.0. GetOriginFactor divides by the same ratio, so 0.5 at index 4 becomes 0.25 and
 * converts back to 0.5.
 */
namespace Sytazo.Paint.Inks.ArtWritingModes
{
    public class StandardDynamicInkTipPressureFactorProvider : IArtDynamicInkTipPressureFactorProvider
    {
        public int TipPressureCount => 10;

        public float GetMultiplicationFactor(int index)
        {
            var step = 1f / this.TipPressureCount;
            if (index == 0)
            {
                return step;
            }

            // Applied one after another, these factors multiply to the same ramp: 0.1 × 2 × 1.5 =
            // 0.3, which is the ratio for index 2.
            return (index + 1f) / index;
        }

        public float GetPressureFactor(int index, float originPressureFactor)
        {
            var step = 1f / this.TipPressureCount;
            var ratio = (index + 1f) * step;
            return originPressureFactor * ratio;
        }

        public float GetOriginFactor(int index, float currentPressureFactor)
        {
            var step = 1f / this.TipPressureCount;
            var ratio = (index + 1f) * step;
            return currentPressureFactor / ratio;
        }
    }
}
