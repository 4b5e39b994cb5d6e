/*
 * Rotates 32-bit and 64-bit unsigned values by combining a left shift and a right shift whose
 * counts add up to the bit width. C# masks shift counts to 5 bits for uint and 6 for ulong. An
 * offset of 0 therefore makes the other shift also 0, and the value comes back unchanged.
 */
using System;
using System.Runtime.CompilerServices;

namespace Sytazo.Mathematics.Numerics
{
    /// <summary>
    /// 提供基本数学算法。
    /// </summary>
    internal static class BitOperations
    {
        /// <summary>
        /// 循环左移位操作。
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [CLSCompliant(false)]
        public static uint RotateLeft(uint value, int offset) => (value << offset) | (value >> (32 - offset));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [CLSCompliant(false)]
        public static ulong RotateLeft(ulong value, int offset) => (value << offset) | (value >> (64 - offset));

        /// <summary>
        /// 循环右移位操作。
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [CLSCompliant(false)]
        public static uint RotateRight(uint value, int offset) => (value >> offset) | (value << (32 - offset));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [CLSCompliant(false)]
        public static ulong RotateRight(ulong value, int offset) => (value >> offset) | (value << (64 - offset));
    }
}
