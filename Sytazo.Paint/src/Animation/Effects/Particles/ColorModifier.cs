/*
 * Blends a particle's colour from the start brush to the final brush in proportion to its Age.
 */
using System.Windows.Media;

namespace Sytazo.Paint.Animation.Effects.Particles
{
    public class ColorModifier : Modifier
    {
        private readonly SolidColorBrush startBrush;
        private readonly SolidColorBrush finalBrush;

        public ColorModifier(SolidColorBrush startBrush, SolidColorBrush finaBrush)
        {
            this.startBrush = startBrush;
            this.finalBrush = finaBrush;
        }

        public override void UpdateParticle(Particle particle, double time)
        {
            // Color arithmetic works on every channel, alpha included. For example, Age 0.5 gives
            // the midpoint of the two colours.
            Color current = this.startBrush.Color + ((this.finalBrush.Color - this.startBrush.Color) * (float)particle.Age);
            // A new brush with default opacity replaces the particle's brush, so an opacity set
            // earlier through Particle.Opacity is lost unless Opacity is assigned again
            // afterwards.
            particle.ColorBrush = new SolidColorBrush(current);
        }
    }
}
