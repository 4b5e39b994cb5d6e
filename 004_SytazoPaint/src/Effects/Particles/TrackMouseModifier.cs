/*
 * Makes an emitter follow the mouse: each emitter update reads the pointer position relative to
 * the host input element and moves the emitter there, so new particles start under the pointer.
 */
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint.Effects.Particles
{
    /// <summary>
    /// particle modifier who makes particles follow mouse.
    /// </summary>
    public class TrackMouseModifier : Modifier
    {
        private readonly IInputElement _hostVisual;

        public TrackMouseModifier(IInputElement hostVisual)
        {
            _hostVisual = hostVisual;
        }

        public override void UpdateEmitter(Emitter emitter, double time)
        {
            var mousePosition = Mouse.GetPosition(_hostVisual);
            emitter.Position = new Point(mousePosition.X, mousePosition.Y);
        }
    }
}
