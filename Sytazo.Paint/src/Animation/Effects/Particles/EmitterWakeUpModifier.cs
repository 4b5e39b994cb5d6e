/*
 * Tells an emitter to wake up a number of particles proportional to the time passed in.
 */
namespace Sytazo.Paint.Animation.Effects.Particles
{
    public class EmitterWakeUpModifier : Modifier
    {
        private readonly int count;

        public EmitterWakeUpModifier(int dischargeCount)
        {
            this.count = dischargeCount;
        }

        public override void UpdateEmitter(Emitter emitter, double time)
        {
            // The product is truncated. For example, count 100 and time 0.25 wake 25 particles,
            // and 0.009 wakes none.
            emitter.WakeUpParticles((int)(count * time));
        }
    }
}
