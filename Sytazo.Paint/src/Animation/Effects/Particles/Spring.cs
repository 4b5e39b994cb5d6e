/*
 * An empty Force subclass; all of its behaviour comes from Force.
 */
namespace Sytazo.Paint.Animation.Effects.Particles
{
    public class Spring : Force
    {
    }
}
