using System.Runtime.InteropServices;

namespace Sytazo.Paint.FourSidesInfraredBlackboardSDK
{
    /// <summary>
    /// One 10-byte touch record of a controller report: status, contact ID (255 for an empty slot),
    /// X and Y in 0..32767 within the panel, and the contact's width and height.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct TouchData
    {
        public byte Status;
        public byte ID;
        public ushort X;
        public ushort Y;
        public ushort W;
        public ushort H;
    }
}
