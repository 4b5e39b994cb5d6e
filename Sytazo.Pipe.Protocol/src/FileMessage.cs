/*
 * Sends a file's bytes together with an id and an optional header supplied by a subclass. The
 * layout is the id as a length-prefixed string, then the header as a length-prefixed block, then
 * the raw file bytes to the end. FromBinary reads them back in the same order. The default header
 * is empty.
 */
using System;

namespace Sytazo.Pipe.Protocol
{
    public class FileMessage : IMessage
    {
        public string FileId { get; set; }
        public byte[] FileData { get; set; }

        /// <summary>
        /// When no id is given, a new GUID string is used.
        /// </summary>
        public FileMessage(byte[] fileData) : this(fileData, Guid.NewGuid().ToString()) { }

        public FileMessage(byte[] fileData, string fileId)
        {
            FileData = fileData;
            FileId = fileId;
        }

        public byte[] ToBinary()
        {
            var builder = new BytesBuilder();
            builder.AppendWithLength(FileId);
            builder.AppendWithLength(GetFileHeader());
            builder.Append(FileData);
            return builder.ToBytes();
        }

        public void FromBinary(byte[] data)
        {
            var reader = new BytesReader(data);
            FileId = reader.ReadStringByLength();
            SetFileHeader(reader.ReadBytesByLength());
            FileData = reader.ReadBytes();
        }

        protected virtual byte[] GetFileHeader() { return new byte[0]; }
        protected virtual void SetFileHeader(byte[] headerData) { }
    }
}
