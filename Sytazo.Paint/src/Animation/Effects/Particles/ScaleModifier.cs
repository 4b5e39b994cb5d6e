using System.Runtime.CompilerServices;
using System.Windows;

namespace Sytazo.Paint.Animation.Effects.Particles
{
    /// <summary>
    /// Scales a particle's size by time.
    /// </summary>
    public class ScaleModifier : Modifier
    {
        private readonly ConditionalWeakTable<Particle, object> _baseSizes = new ConditionalWeakTable<Particle, object>();

        public override void UpdateParticle(Particle particle, double time)
        {
            // The size seen on the first call is kept, and each call scales that base size by time.
            Size baseSize = (Size)_baseSizes.GetValue(particle, p => p.Size);
            particle.Size = new Size(baseSize.Width * time, baseSize.Height * time);
        }
    }
}
