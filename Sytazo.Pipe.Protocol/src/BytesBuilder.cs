/*
 * Builds a byte message by appending or prepending raw bytes, integers, UTF-8 strings and
 * timestamps, in the layout BytesReader reads back in the same order. Each append allocates a new
 * array holding the old content plus the new bytes through BytesUtility.CombineBytes, so the cost
 * of each append grows with the buffer size. The WithLength forms put a 4-byte Int32 length in
 * front of the payload, which is the layout BytesReader.ReadBytesByLength expects.
 */
using System;
using System.Text;

namespace Sytazo.Pipe.Protocol
{
    public class BytesBuilder
    {
        private byte[] _bytesBuffer;

        public BytesBuilder()
        {
            _bytesBuffer = new byte[0];
        }

        public int Length
        {
            get { return _bytesBuffer.Length; }
        }

        public void Append(byte[] bytesToAppend)
        {
            // Null or empty input leaves the buffer unchanged.
            if (BytesUtility.IsNullOrEmtpy(bytesToAppend))
                return;

            _bytesBuffer = BytesUtility.CombineBytes(_bytesBuffer, bytesToAppend);
        }

        public void Append(int intToAppend)
        {
            // Writes 4 bytes in BitConverter's host byte order; the reader decodes them with the
            // same converter.
            Append(BitConverter.GetBytes(intToAppend));
        }

        public void Append(long longTpAppend)
        {
            Append(BitConverter.GetBytes(longTpAppend));
        }

        public void Append(string stringToAppend)
        {
            Append(Encoding.UTF8.GetBytes(stringToAppend));
        }

        public void Append(DateTime dateTimeToAppend)
        {
            // Always 14 one-byte digits with no length prefix, matching ReadDateTime, which reads
            // exactly 14 bytes; the Kind and sub-second parts are dropped.
            Append(dateTimeToAppend.ToString("yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture));
        }

        public void AppendWithLength(byte[] bytesToAppend)
        {
            if (bytesToAppend == null)
                throw new ArgumentNullException("bytesToAppend");

            // Example: "hi" becomes 02 00 00 00 68 69 on a little-endian host, six bytes in all;
            // an empty array writes only a zero length.
            Append(bytesToAppend.Length);
            Append(bytesToAppend);
        }

        public void AppendWithLength(string stringToAppend)
        {
            if (stringToAppend == null)
                throw new ArgumentNullException("stringToAppend");

            AppendWithLength(Encoding.UTF8.GetBytes(stringToAppend));
        }

        public void PreviousAppend(byte[] bytesToAppend)
        {
            _bytesBuffer = BytesUtility.CombineBytes(bytesToAppend, _bytesBuffer);
        }

        public void PreviousAppend(int intToAppend)
        {
            PreviousAppend(BitConverter.GetBytes(intToAppend));
        }

        public void PreviousAppend(string stringToAppend)
        {
            PreviousAppend(Encoding.UTF8.GetBytes(stringToAppend));
        }

        public void PreviousAppendWithLength(byte[] bytesToAppend)
        {
            // Unlike AppendWithLength, null or empty input writes nothing here, not even a zero
            // length.
            if (BytesUtility.IsNullOrEmtpy(bytesToAppend))
                return;

            // The calls run payload first, then length, because each one prepends; this leaves the
            // length in front of the payload at the head of the buffer.
            PreviousAppend(bytesToAppend);
            PreviousAppend(bytesToAppend.Length);
        }

        public void PreviousAppendWithLength(string stringToAppend)
        {
            PreviousAppendWithLength(Encoding.UTF8.GetBytes(stringToAppend));
        }

        public byte[] ToBytes()
        {
            // Returns the internal array itself; later appends build new arrays, so an array
            // already returned is not changed by them.
            return _bytesBuffer;
        }

        public void Clear()
        {
            _bytesBuffer = new byte[0];
        }
    }
}
