namespace Sytazo.Paint.Effects.Particles
{
    /// <summary>
    /// Drag make the particles be affected by the viscosity of the air, the flow will gradually 
    /// decrease the speed, and eventually go to a stop, as the resistance is equal to advance.
    /// </summary>
    public class Drag : Force
    {
    }
}
