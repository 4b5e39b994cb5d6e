using System;

namespace Sytazo.Paint.Effects.Particles
{
    /// <summary>
    /// particle modifier who affect the particle's opacity.
    /// </summary>
    public class OpacityModifier : Modifier
    {
        public override void UpdateParticle(Particle particle, double time)
        {
            // special values, which means nice animation effects.
            particle.Opacity = Math.Sin(Math.PI * particle.Age);
        }
    }
}
