using System.Windows;

namespace Sytazo.Paint.Effects.Particles
{
    /// <summary>
    /// particle modifier who affect the particle's scale.
    /// </summary>
    public class ScaleModifier : Modifier
    {
        public override void UpdateParticle(Particle particle, double time)
        {
            // special values, which means nice animation effects.
            particle.Size = new Size(particle.Size.Width * time, particle.Size.Height * time);
        }
    }
}
