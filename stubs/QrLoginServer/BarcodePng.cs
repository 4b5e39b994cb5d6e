// Part of the QR-login stand-in: draws the qrkey as a one-row barcode (each bit of the key's bytes a
// dark or light bar) and encodes it as a grayscale PNG, so the image the client saves carries the code.
using System.Buffers.Binary;
using System.IO.Compression;
using System.Text;

namespace Stubs;

internal static class BarcodePng
{
    private const int BarWidth = 2;
    private const int Height = 48;
    private const int QuietZone = 8;
    private static readonly uint[] CrcTable = Enumerable.Range(0, 256).Select(n =>
    {
        var c = (uint)n;
        for (var k = 0; k < 8; k++)
            c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
        return c;
    }).ToArray();

    public static byte[] Encode(string text)
    {
        var bits = Encoding.UTF8.GetBytes(text).SelectMany(b => Enumerable.Range(0, 8).Select(i => (b >> (7 - i) & 1) == 1)).ToArray();
        var width = (bits.Length * BarWidth) + (2 * QuietZone);
        var row = new byte[width + 1]; // filter byte 0, then one gray byte per pixel
        for (var x = 0; x < width; x++)
        {
            var bit = (x - QuietZone) / BarWidth;
            row[x + 1] = x >= QuietZone && bit < bits.Length && bits[bit] ? (byte)0 : (byte)255;
        }

        using var pixels = new MemoryStream();
        using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, leaveOpen: true))
        {
            for (var y = 0; y < Height; y++)
                zlib.Write(row);
        }

        var header = new byte[13];
        BinaryPrimitives.WriteInt32BigEndian(header, width);
        BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), Height);
        header[8] = 8; // bit depth; colour type 0 (gray), deflate, filter 0, no interlace

        using var png = new MemoryStream();
        png.Write([0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A]);
        WriteChunk(png, "IHDR", header);
        WriteChunk(png, "IDAT", pixels.ToArray());
        WriteChunk(png, "IEND", []);
        return png.ToArray();
    }

    private static void WriteChunk(Stream stream, string type, byte[] data)
    {
        Span<byte> number = stackalloc byte[4];
        BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
        stream.Write(number);
        var typeAndData = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        stream.Write(typeAndData);
        var crc = 0xFFFFFFFFu;
        foreach (var b in typeAndData)
            crc = CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
        BinaryPrimitives.WriteUInt32BigEndian(number, crc ^ 0xFFFFFFFFu);
        stream.Write(number);
    }
}
