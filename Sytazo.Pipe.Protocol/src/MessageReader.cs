/*
 * Splits a byte stream into messages framed as a four-byte length followed by that many bytes,
 * keeping partial data between calls. _receivedData holds the bytes not yet consumed.
 * _receivedDataLength holds the length already read for a pending frame, or -1 when the next four
 * bytes are a header. Each Read appends the new bytes, emits every complete frame and stores the
 * remainder.
 */
using System;
using System.Collections.Generic;

namespace Sytazo.Pipe.Protocol
{
    public class MessageReader : IMessageReader
    {
        private byte[] _receivedData;
        private int _receivedDataLength;

        public MessageReader()
        {
            _receivedDataLength = -1;
        }

        public IList<IMessageEntity> Read(byte[] data)
        {
            // Null or empty input returns null rather than an empty list and leaves the buffered
            // state unchanged.
            if (data == null || data.Length == 0) return null;

            var result = new List<IMessageEntity>();
            var msgLength = _receivedDataLength;
            var newData = _receivedData == null ? data : BytesUtility.CombineBytes(_receivedData, new[] { data });
            // With msgLength at -1 the loop always continues while data remains; it ends once the
            // data is fully consumed and set to null.
            while (newData != null && msgLength <= newData.Length)
            {
                if (msgLength == -1)
                {
                    try
                    {
                        if (newData.Length == 0)
                        {
                            newData = null;
                            msgLength = -1;
                            break;
                        }
                        // Fewer than four bytes wait for the next call.
                        if (newData.Length < 4) break;
                        msgLength = BitConverter.ToInt32(newData, default(int));
                        // A negative length discards all buffered data and resets to header state.
                        if (msgLength < 0)
                        {
                            newData = null;
                            msgLength = -1;
                            break;
                        }
                        // The header is dropped before the body is sliced.
                        newData = BytesUtility.SelectBytes(newData, 4);
                    }
                    catch
                    {
                        newData = null;
                        msgLength = -1;
                        break;
                    }
                }

                // A zero-length frame emits nothing and moves on to the next header.
                if (msgLength != 0)
                {
                    // For an incomplete body, msgLength stays set so the next call does not reread
                    // a header. For example, header 10 plus 6 body bytes stops here; a later Read
                    // of 4 bytes makes 10 and emits one entity.
                    if (msgLength > newData.Length) break;

                    var entity = new MessageEntity(BytesUtility.SelectBytes(newData, 0, msgLength));
                    result.Add(entity);
                    newData = newData.Length == msgLength
                        ? null
                        : BytesUtility.SelectBytes(newData, msgLength);
                    msgLength = -1;
                }
                else
                {
                    msgLength = -1;
                }
            }

            _receivedDataLength = msgLength;
            _receivedData = newData;
            return result;
        }
    }
}
