/*
 * Holds only constants giving default sizes, padding and a move offset for table layout.
 */
using System.Windows;

namespace Sytazo.Paint.Table
{
    public static class TableLayoutHelper
    {
        public const double DefaultRowHeight = 54;

        /// <summary>
        /// The default header height of 60 is taller than the default row height of 54.
        /// </summary>
        public const double DefaultHeaderHeight = 60;

        public const double DefaultColumnWidth = 100;

        public const double DeviceMoveOffset = 20;

        public const double HPadding = 24;
        public const double VPadding = 24;
    }
}
