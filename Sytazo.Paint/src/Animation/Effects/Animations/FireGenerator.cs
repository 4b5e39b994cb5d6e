using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Sytazo.Paint.Animation.Effects.Animations
{
    /// <summary>
    /// A burning field of heat values, one byte per pixel, row 0 at the top. Each update feeds heat
    /// in at the bottom row and lets it rise one row, cooling and drifting sideways as it goes; once
    /// put out, no heat is fed in and the flames die away within <see cref="FireHeight"/> updates.
    /// </summary>
    internal class FireGenerator
    {
        public const int FireWidth = 128;

        public const int FireHeight = 64;

        public const double Dpi = 96;

        /// <summary>
        /// Largest cooling per row, so flames reach about two thirds of the way up.
        /// </summary>
        private const int MaxCooling = 12;

        private readonly Random _random = new Random();

        public FireGenerator(int width, int height)
        {
            Width = width;
            Height = height;
            FireData = new byte[width * height];
        }

        public int Width { get; }

        public int Height { get; }

        /// <summary>
        /// Heat per pixel, 0 cold to 255 hottest, as palette indices of <see cref="SetupFirePalette"/>.
        /// </summary>
        public byte[] FireData { get; }

        public void UpdateFire(bool putOut)
        {
            var bottom = (Height - 1) * Width;
            for (var x = 0; x < Width; x++)
            {
                FireData[bottom + x] = putOut ? (byte)0 : (byte)_random.Next(200, 256);
            }

            for (var y = 0; y < Height - 1; y++)
            {
                for (var x = 0; x < Width; x++)
                {
                    var drift = _random.Next(-1, 2);
                    var source = FireData[(y + 1) * Width + Math.Min(Width - 1, Math.Max(0, x + drift))];
                    FireData[y * Width + x] = (byte)Math.Max(0, source - _random.Next(MaxCooling));
                }
            }
        }

        /// <summary>
        /// Cold is transparent; heat goes from dark red through orange and yellow to white.
        /// </summary>
        public static BitmapPalette SetupFirePalette()
        {
            var colors = new List<Color>(256);
            for (var i = 0; i < 256; i++)
            {
                var alpha = (byte)Math.Min(255, i * 3);
                var red = (byte)Math.Min(255, i * 3);
                var green = (byte)Math.Max(0, Math.Min(255, (i - 85) * 3));
                var blue = (byte)Math.Max(0, Math.Min(255, (i - 170) * 3));
                colors.Add(Color.FromArgb(alpha, red, green, blue));
            }

            return new BitmapPalette(colors);
        }
    }
}
