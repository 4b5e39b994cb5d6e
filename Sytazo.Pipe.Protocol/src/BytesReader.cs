/*
 * Reads values back from a byte array in the layout BytesBuilder writes, keeping a cursor that
 * each read advances by the bytes it consumes. Sized reads check the unread count first and throw
 * InvalidOperationException when too few bytes remain, leaving the cursor where it was.
 * MoveBackward advances the cursor and MoveForward moves it back toward the start; the
 * length-prefixed read uses MoveForward to undo its prefix read on failure.
 */
using System;
using System.Text;

namespace Sytazo.Pipe.Protocol
{
    public class BytesReader
    {
        private readonly byte[] _bytesBuffer;
        private int _currentIdx;

        public BytesReader(byte[] bytesToRead)
        {
            // The array is kept, not copied, so later changes the caller makes to it are seen by
            // later reads.
            _bytesBuffer = bytesToRead;
            _currentIdx = 0;
        }

        public int Length
        {
            // A null buffer reports -1, so every sized read fails its unread-length check.
            get { return BytesUtility.GetLength(_bytesBuffer); }
        }

        public int UnreadLength
        {
            get { return Length - _currentIdx; }
        }

        public void MoveToStart()
        {
            _currentIdx = 0;
        }

        public void MoveToEnd()
        {
            _currentIdx = Length;
        }

        public void MoveTo(int indexToMove)
        {
            // An index equal to Length is allowed and marks the end.
            if (indexToMove < 0 || indexToMove > Length)
                throw new ArgumentOutOfRangeException("indexToMove");

            _currentIdx = indexToMove;
        }

        public void MoveBackward(int stepToMove)
        {
            // Increases the cursor; a step beyond the unread count throws, so the cursor never
            // passes Length.
            if (stepToMove > UnreadLength)
                throw new ArgumentOutOfRangeException("stepToMove");

            _currentIdx += stepToMove;
        }

        public void MoveForward(int stepToMove)
        {
            // Decreases the cursor; a step larger than the cursor throws, so it never goes below
            // zero.
            if (stepToMove > _currentIdx)
                throw new ArgumentOutOfRangeException("stepToMove");

            _currentIdx -= stepToMove;
        }

        public int ReadInt32()
        {
            if (UnreadLength < 4)
                throw new InvalidOperationException();

            var ret = BitConverter.ToInt32(_bytesBuffer, _currentIdx);
            MoveBackward(4);

            return ret;
        }

        public long ReadLong()
        {
            if (UnreadLength < 8)
                throw new InvalidOperationException();

            var ret = BitConverter.ToInt64(_bytesBuffer, _currentIdx);
            MoveBackward(8);

            return ret;
        }

        public byte[] ReadBytes()
        {
            // Copies everything from the cursor to the end; when the cursor is already at the end
            // it returns an empty array.
            var bytes = BytesUtility.SelectBytes(_bytesBuffer, _currentIdx);
            MoveToEnd();
            return bytes;
        }

        public byte[] ReadBytes(int readLength)
        {
            if (UnreadLength < readLength)
                throw new InvalidOperationException();

            var ret = BytesUtility.SelectBytes(_bytesBuffer, _currentIdx, readLength);
            MoveBackward(readLength);

            return ret;
        }

        public string ReadString(int readLength)
        {
            var bytes = ReadBytes(readLength);
            return Encoding.UTF8.GetString(bytes);
        }

        public DateTime ReadDateTime()
        {
            var dateTimeStr = ReadString(14);
            // Fields sit at fixed offsets: the year in characters 0 to 3, then month, day, hour,
            // minute and second, two digits each. Non-digit text or out-of-range values throw
            // after the 14 bytes have already been consumed.
            return new DateTime(int.Parse(dateTimeStr.Substring(0, 4)),
                                int.Parse(dateTimeStr.Substring(4, 2)),
                                int.Parse(dateTimeStr.Substring(6, 2)),
                                int.Parse(dateTimeStr.Substring(8, 2)),
                                int.Parse(dateTimeStr.Substring(10, 2)),
                                int.Parse(dateTimeStr.Substring(12, 2)));
        }

        public byte[] ReadBytesByLength()
        {
            var len = ReadInt32();
            try
            {
                if (len < 0)
                    throw new InvalidOperationException();

                return ReadBytes(len);
            }
            catch (InvalidOperationException)
            {
                // Rewinds over the 4-byte prefix so a failed read leaves the cursor where it
                // started. Example: bytes 05 00 00 00 61 62 give a length of 5 with only 2 unread,
                // so the read throws with the cursor back at 0.
                MoveForward(4);
                throw;
            }
        }

        public string ReadStringByLength()
        {
            var bytes = ReadBytesByLength();
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
