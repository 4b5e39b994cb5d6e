using System.Windows;

namespace Sytazo.Paint.Animation.Effects.Particles
{
    /// <summary>
    /// Scales a particle's size by time.
    /// </summary>
    public class ScaleModifier : Modifier
    {
        public override void UpdateParticle(Particle particle, double time)
        {
            // The size is multiplied again on every call, so the shrinking compounds while time is
            // below 1.
            particle.Size = new Size(particle.Size.Width * time, particle.Size.Height * time);
        }
    }
}
