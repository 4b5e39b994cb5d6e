using System;
using System.Windows;

namespace Sytazo.Paint.Effects.Particles
{
    /// <summary>
    /// modifies the velocity in a horizontal sine pattern to give particles a smooth wave.
    /// </summary>
    public class SineForceModifier : Modifier
    {
        /// <summary>
        /// sin width (pixels).
        /// </summary>
        private readonly double _width;

        public SineForceModifier(double width)
        {
            _width = width;
        }

        public override void UpdateParticle(Particle particle, double time)
        {
            particle.Velocity += new Vector(Math.Cos(2 * Math.PI * particle.Age * _width), 0.0);
        }
    }
}
