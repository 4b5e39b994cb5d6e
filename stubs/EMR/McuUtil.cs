// Stand-in for the board MCU library (namespace EMR), which talks to the microcontroller of an
// electromagnetic-pen board that draws ink in hardware. There is no such device here, so FindMcu reports
// none and Sytazo.Paint's HardwareAccelaratedInkProvider never picks the hardware ink; the writing calls do nothing.
using System.Windows.Media;

namespace EMR
{
    public static class McuUtil
    {
        /// <summary>Where the library would log; kept as given.</summary>
        public static object Tracer { get; set; }

        /// <summary>No board MCU is attached.</summary>
        public static bool FindMcu() => false;

        public static void WritingLineLaunch(bool isAntiAliasing, byte replenishLine, byte replenishLinePoint)
        {
        }

        /// <summary>Without a board nothing draws in hardware, so the stroke is left to software.</summary>
        public static bool WritingStart(float thickness, Color color)
        {
            return false;
        }

        public static void WritingStop(int wearTime)
        {
        }

        public static void WritingExit()
        {
        }
    }
}
