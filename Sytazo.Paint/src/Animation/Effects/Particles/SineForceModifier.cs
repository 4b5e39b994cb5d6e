/*
 * Adds a horizontal push of cos(2π·Age·width) on each update, so width sets how many sideways
 * oscillations occur over a particle's life.
 */
using System;
using System.Windows;

namespace Sytazo.Paint.Animation.Effects.Particles
{
    public class SineForceModifier : Modifier
    {
        private readonly double width;

        public SineForceModifier(double width)
        {
            this.width = width;
        }

        public override void UpdateParticle(Particle particle, double time)
        {
            // The result is added to velocity rather than replacing it. For example, width 2 gives
            // two full cycles as Age goes from 0 to 1.
            particle.Velocity += new Vector(Math.Cos(Math.PI * 2 * particle.Age * width), 0);
        }
    }
}
