/*
 * Classifies generation-8 devices two separate ways: by USB identity against five McuHunter MCU
 * values, and by product model name against regex lists tried in tier order, with the name's
 * prefix as a fallback.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Sytazo.Mcu
{
    public static class Generation8Helper
    {
        /// <summary>
        /// Patterns are unanchored, so they match anywhere in the name; "xBH07ECx" counts as Basic.
        /// </summary>
        internal static readonly IList<string> BasicPatterns = new List<string> { "FH\\d+EC", "BH\\d+EC", "FH\\d+EE" };
        internal static readonly IList<string> ClassicPatterns = new List<string> { "FH\\d+EA", "BH\\d+EA", "BH\\d+ED", "BH\\d+EE", "BH\\d+EF" };
        internal static readonly IList<string> FlagshipPatterns = new List<string> { "FH\\d+EB", "BH\\d+EB" };

        public static bool IsGeneration8Device(UsbId usbId) =>
            usbId.IsSameMcu(McuHunter.McuVIII) ||
            usbId.IsSameMcu(McuHunter.McuVIIIMultiScreensLeft) ||
            usbId.IsSameMcu(McuHunter.McuVIIIMultiScreensMiddle) ||
            usbId.IsSameMcu(McuHunter.McuVIIIMultiScreensRight) ||
            usbId.IsSameMcu(McuHunter.McuVIIIFourSidesInfraredBlackboard);

        public static Generation8ProductModel GetGeneration8ProductModel(string productModelName)
        {
            // Basic is tried before Classic and Flagship, so a name matching several lists takes
            // the earlier tier. A null name makes Regex.IsMatch throw.
            if (BasicPatterns.Any(c => Regex.IsMatch(productModelName, c))) return Generation8ProductModel.Basic;
            if (ClassicPatterns.Any(c => Regex.IsMatch(productModelName, c))) return Generation8ProductModel.Classic;
            if (FlagshipPatterns.Any(c => Regex.IsMatch(productModelName, c))) return Generation8ProductModel.Flagship;
            // If no pattern matches, an FH or BH prefix still means generation 8 of unknown tier.
            // "FH12" gives Unknown, and "AB12EC" gives NonGeneration8.
            return productModelName.StartsWith("FH") || productModelName.StartsWith("BH")
                ? Generation8ProductModel.Unknown
                : Generation8ProductModel.NonGeneration8;
        }
    }
}
