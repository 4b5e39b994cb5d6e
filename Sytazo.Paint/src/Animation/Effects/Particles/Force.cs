/*
 * An empty abstract base with only a protected constructor, holding no state.
 */
namespace Sytazo.Paint.Animation.Effects.Particles
{
    public abstract class Force
    {
        protected Force()
        {
        }
    }
}
