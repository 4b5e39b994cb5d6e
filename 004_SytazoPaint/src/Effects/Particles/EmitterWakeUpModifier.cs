namespace Sytazo.Paint.Effects.Particles
{
    /// <summary>
    /// emitter modifier who affects particle's activation.
    /// </summary>
    public class EmitterWakeUpModifier : Modifier
    {
        /// <summary>
        /// particle count to emit from the emitter once per second.
        /// </summary>
        private readonly int _dischargeCount;

        public EmitterWakeUpModifier(int dischargeCount)
        {
            _dischargeCount = dischargeCount;
        }

        public override void UpdateEmitter(Emitter emitter, double time)
        {
            // wake particle randomly.
            emitter.WakeUpParticles((int)(_dischargeCount * time));
        }
    }
}
