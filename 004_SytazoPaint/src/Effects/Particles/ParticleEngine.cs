using System.Collections.Generic;

namespace Sytazo.Paint.Effects.Particles
{
    /// <summary>
    /// particle engine is the heart of PARTICLE emitter management.
    /// </summary>
    public class ParticleEngine
    {
        /// <summary>
        /// emitters which will generate particles.
        /// </summary>
        public List<Emitter> Emitters = new List<Emitter>();

        /// <summary>
        /// initializes emitters.
        /// </summary>
        public void Initialize()
        {
            foreach (Emitter emitter in Emitters)
            {
                emitter.Initialize();
            }
        }

        /// <summary>
        /// updates all particle emitters.
        /// </summary>
        public void Update(double time)
        {
            foreach (Emitter emitter in Emitters)
            {
                emitter.Update(time);
            }
        }
    }
}
