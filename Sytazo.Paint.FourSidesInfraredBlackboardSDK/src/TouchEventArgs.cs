/*
 * Immutable touch report passed on from MCUConnector. X and Y are normalized within one board
 * half, W and H give the contact size, and ID is shifted by 256.
 */
namespace Sytazo.Paint.FourSidesInfraredBlackboardSDK
{
    public class TouchEventArgs
    {
        public TouchEventArgs(double x, double y, ushort w, ushort h, TouchRegion region, int id, TouchStatus touchStatus)
        {
            X = x;
            Y = y;
            W = w;
            H = h;
            Region = region;
            ID = id;
            TouchStatus = touchStatus;
        }
        public double X { get; }
        public double Y { get; }
        public ushort W { get; }
        public ushort H { get; }
        public int ID { get; }
        public TouchStatus TouchStatus { get; }
        public TouchRegion Region { get; }
    }
}
