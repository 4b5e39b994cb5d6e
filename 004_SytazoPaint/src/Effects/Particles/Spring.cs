namespace Sytazo.Paint.Effects.Particles
{
    /// <summary>
    /// Spring forces are like a giant rubber band pulling towards a central spot. The farther away a particle is 
    /// to that point, the stronger the pull back towards it. Since you can set the springiness of this force,
    /// this can be adjusted to give you bouncey looking effects.
    /// </summary>
    public class Spring : Force
    {

    }
}
