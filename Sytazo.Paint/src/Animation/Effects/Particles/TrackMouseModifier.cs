/*
 * Moves the emitter to the mouse position on each update, so new particles appear under the
 * cursor.
 */
using System.Windows;
using System.Windows.Input;
using Point = System.Windows.Point;

namespace Sytazo.Paint.Animation.Effects.Particles
{
    public class TrackMouseModifier : Modifier
    {
        private readonly IInputElement hostVisual;

        public TrackMouseModifier(IInputElement hostVisual)
        {
            this.hostVisual = hostVisual;
        }

        public override void UpdateEmitter(Emitter emitter, double time)
        {
            // Mouse.GetPosition returns coordinates relative to the host element, which matches
            // the space the particles are drawn in.
            Point pos = Mouse.GetPosition(hostVisual);
            emitter.Position = new Point(pos.X, pos.Y);
        }
    }
}
