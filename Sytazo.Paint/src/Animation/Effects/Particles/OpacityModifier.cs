/*
 * Fades each particle in and out: sin(π·Age) rises from 0 to 1 at Age 0.5 and falls back to 0 at
 * the end of its life.
 */
using System;

namespace Sytazo.Paint.Animation.Effects.Particles
{
    public class OpacityModifier : Modifier
    {
        public override void UpdateParticle(Particle particle, double time)
        {
            particle.Opacity = Math.Sin(Math.PI * particle.Age);
        }
    }
}
