using System.Windows;

namespace Sytazo.Paint.Effects.Particles
{
    /// <summary>
    /// particle modifier who affect the particle's position.
    /// </summary>
    public class LineModifier : Modifier
    {
        /// <summary>
        /// the length of the liner emitter.
        /// </summary>
        private readonly int _length;

        public LineModifier(int length)
        {
            _length = length;
        }

        public override void UpdateEmitter(Emitter emitter, double time)
        {
            //modifies emitter position from start.
            var position = emitter.Position;
            position.X = time * _length;
            emitter.Position = position;
        }
    }
}
