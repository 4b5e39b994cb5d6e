/*
 * Static byte-array helpers used by BytesBuilder and BytesReader: length with a null marker, a
 * null-or-empty test, equality, concatenation and sub-range copies.
 */
using System;
using System.Linq;

namespace Sytazo.Pipe.Protocol
{
    static class BytesUtility
    {
        public static int GetLength(byte[] bytes)
        {
            // -1 tells a null array apart from an empty one.
            if (bytes == null)
                return -1;

            return bytes.Length;
        }

        public static bool IsNullOrEmtpy(byte[] bytes)
        {
            return bytes == null || bytes.Length == 0;
        }

        public static bool CompareBytes(byte[] bytes1, byte[] bytes2)
        {
            if (bytes1 == null && bytes2 == null)
                return true;

            // The XOR is true when exactly one side is null.
            if (bytes1 == null ^ bytes2 == null)
                return false;

            if (bytes1.Length != bytes2.Length)
                return false;

            // Compares element by element, only after the lengths match, so bytes2[idx] stays in
            // range.
            return !bytes1.Where((t, idx) => !t.Equals(bytes2[idx])).Any();
        }

        public static byte[] CombineBytes(byte[] targetBytes, params byte[][] appendBytes)
        {
            if(targetBytes == null)
                throw new ArgumentNullException("targetBytes");

            // A null params array returns the target itself, not a copy.
            if (appendBytes == null)
                return targetBytes;

            // Null entries add nothing to the size and are skipped when copying. Example: target
            // [1,2] with [3], null and [4,5] gives [1,2,3,4,5].
            var newBytes = new byte[targetBytes.Length + appendBytes.Where(t => t != null).Sum(t => t.Length)];

            Buffer.BlockCopy(targetBytes, 0, newBytes , 0, targetBytes.Length);
            var copyOffset = targetBytes.Length;

            foreach (var bytes in appendBytes)
            {
                if (bytes == null)
                    continue;

                Buffer.BlockCopy(bytes, 0, newBytes, copyOffset, bytes.Length);
                copyOffset += bytes.Length;
            }

            return newBytes;
        }

        public static byte[] SelectBytes(byte[] originalBytes, int offset)
        {
            if (originalBytes == null)
                throw new ArgumentNullException("originalBytes");

            // Takes everything from offset to the end; an offset past the end gives a negative
            // length and an ArgumentException.
            return SelectBytes(originalBytes, offset, originalBytes.Length - offset);
        }

        public static byte[] SelectBytes(byte[] originalBytes, int offset, int length)
        {
            if (originalBytes == null)
                throw new ArgumentNullException("originalBytes");

            if (offset < 0)
                throw new ArgumentException("offset");

            if (length < 0)
                throw new ArgumentException("length");

            // The length is clamped to what remains. Example: 10 bytes with offset 8 and length 5
            // copies 2 bytes.
            var readLength = Math.Min(originalBytes.Length - offset, length);
            var newBytes = new byte[readLength];
            Buffer.BlockCopy(originalBytes, offset, newBytes , 0, readLength);

            return newBytes;
        }
    }
}
