using System.Windows.Media;

namespace Sytazo.Paint.Effects.Particles
{
    /// <summary>
    /// particle modifier who affect the particle's color.
    /// </summary>
    public class ColorModifier : Modifier
    {
        /// <summary>
        /// start color.
        /// </summary>
        private readonly SolidColorBrush _startBrush;

        /// <summary>
        /// final color.
        /// </summary>
        private readonly SolidColorBrush _finalBrush;

        public ColorModifier(SolidColorBrush startBrush, SolidColorBrush finaBrush)
        {
            _startBrush = startBrush;
            _finalBrush = finaBrush;
        }

        public override void UpdateParticle(Particle particle, double time)
        {
            // transition the color based on the particle age (from 0.0 ~ 1.0).
            var newColor = _startBrush.Color + ((_finalBrush.Color - _startBrush.Color) * (float)particle.Age);

            // generate a new immutable brush instance.
            particle.ColorBrush = new SolidColorBrush(newColor);
        }
    }
}
