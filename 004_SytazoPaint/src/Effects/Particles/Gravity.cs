namespace Sytazo.Paint.Effects.Particles
{
    /// <summary>
    /// gravity is affected by the instantaneous gravity of speed, tears will increasingly 
    /// faster, and finally accelerates to the emitter you see down the pace is always the same.
    /// </summary>
    public class Gravity : Force
    {
    }
}
