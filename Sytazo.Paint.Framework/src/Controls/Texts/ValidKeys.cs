/*
 * Answers whether a WPF Key is in a fixed set: top-row and numpad digits, letters A to Z, the
 * numpad multiply, add, subtract and divide keys, Space and ImeProcessed.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace Sytazo.Paint.Framework.Controls.Texts
{
    public static class ValidKeys
    {
        /// <summary>
        /// Membership is a HashSet lookup, so each call costs constant time; any key not listed,
        /// such as Enter, Back or the arrow keys, returns false.
        /// </summary>
        public static bool Contains(Key e) => _keys.Contains(e);


        /// <summary>
        /// Built once and never changed afterwards; ImeProcessed is the key WPF reports when an
        /// input method editor takes the keystroke, so such keystrokes also count as contained.
        /// </summary>
        private static readonly HashSet<Key> _keys = new HashSet<Key>
        {
            Key.D0,
            Key.D1,
            Key.D2,
            Key.D3,
            Key.D4,
            Key.D5,
            Key.D6,
            Key.D7,
            Key.D8,
            Key.D9,
            Key.NumPad0,
            Key.NumPad1,
            Key.NumPad2,
            Key.NumPad3,
            Key.NumPad4,
            Key.NumPad5,
            Key.NumPad6,
            Key.NumPad7,
            Key.NumPad8,
            Key.NumPad9,
            Key.A,
            Key.B,
            Key.C,
            Key.D,
            Key.E,
            Key.F,
            Key.G,
            Key.H,
            Key.I,
            Key.J,
            Key.K,
            Key.L,
            Key.M,
            Key.N,
            Key.O,
            Key.P,
            Key.Q,
            Key.R,
            Key.S,
            Key.T,
            Key.U,
            Key.V,
            Key.W,
            Key.X,
            Key.Y,
            Key.Z,
            Key.Multiply,
            Key.Add,
            Key.Subtract,
            Key.Divide,
            Key.Space,
            Key.ImeProcessed,
        };
    }
}
