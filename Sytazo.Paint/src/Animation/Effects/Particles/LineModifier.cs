/*
 * Slides the emitter horizontally as time runs from 0 to 1, leaving Y unchanged.
 */
using System.Windows;

namespace Sytazo.Paint.Animation.Effects.Particles
{
    public class LineModifier : Modifier
    {
        private readonly int length;

        public LineModifier(int length)
        {
            this.length = length;
        }

        public override void UpdateEmitter(Emitter emitter, double time)
        {
            // Point is a struct, so the copy is edited and then assigned back.
            var position = emitter.Position;
            // X is set absolutely, not relative to where the emitter began. For example, length
            // 200 and time 0.5 put X at 100.
            position.X = time * this.length;
            emitter.Position = position;
        }
    }
}
