/*
 * Holds a list of emitters and forwards Initialize and Update to each one in list order, passing
 * time through unchanged.
 */
using System.Collections.Generic;

namespace Sytazo.Paint.Animation.Effects.Particles
{
    public class ParticleEngine
    {
        public List<Emitter> Emitters
        {
            get;
            set;
        } = new List<Emitter>();

        public void Initialize()
        {
            foreach (var emitter in Emitters)
            {
                emitter.Initialize();
            }
        }

        public void Update(double time)
        {
            foreach (var emitter in Emitters)
            {
                emitter.Update(time);
            }
        }
    }
}
