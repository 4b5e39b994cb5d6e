/*
 * Maps an elapsed time in milliseconds to a fixed Chinese label for its bucket, checking the
 * bounds from the smallest up; each bucket includes its lower bound and excludes its upper bound.
 */
namespace Briviro
{
    public static  class LongExtension
    {
        public static string ConvertMilliseconds(this long totalMilliseconds)
        {
            // Negative values also land here, since anything under 100 matches first.
            if (totalMilliseconds < 100) return "0.1秒以内";
            if (totalMilliseconds >= 100 && totalMilliseconds < 500)
                return "0.1~0.5秒";
            if (totalMilliseconds >= 500 && totalMilliseconds < 1000)
                return "0.5~1秒";
            if (totalMilliseconds >= 1000 && totalMilliseconds < 1500)
                return "1~1.5秒";
            if (totalMilliseconds >= 1500 && totalMilliseconds < 2000)
                return "1.5~2秒";
            if (totalMilliseconds >= 2000 && totalMilliseconds < 2500)
                return "2~2.5秒";
            if (totalMilliseconds >= 2500 && totalMilliseconds < 3000)
                return "2.5~3秒";
            // Buckets widen as the value grows: half-second steps up to 3 s, then 1 s, 2 s, 5 s,
            // 15 s, 30 s and 60 s. For example, 1499 gives "1~1.5秒" while 1500 gives "1.5~2秒".
            if (totalMilliseconds >= 3000 && totalMilliseconds < 4000)
                return "3~4秒";
            if (totalMilliseconds >= 4000 && totalMilliseconds < 5000)
                return "4~5秒";
            if (totalMilliseconds >= 5000 && totalMilliseconds < 6000)
                return "5~6秒";
            if (totalMilliseconds >= 6000 && totalMilliseconds < 8000)
                return "6~8秒";
            if (totalMilliseconds >= 8000 && totalMilliseconds < 10000)
                return "8~10秒";
            if (totalMilliseconds >= 10000 && totalMilliseconds < 15000)
                return "10~15秒";
            if (totalMilliseconds >= 15000 && totalMilliseconds < 30000)
                return "15~30秒";
            if (totalMilliseconds >= 30000 && totalMilliseconds < 60000)
                return "30~60秒";
            if (totalMilliseconds >= 60000 && totalMilliseconds < 120000)
                return "60~120秒";
            if (totalMilliseconds >= 120000 && totalMilliseconds < 180000)
                return "120~180秒";

            // Reached for 180000 and above; by this point the lower-bound checks above are always
            // true, because smaller values returned earlier.
            return "180秒以上";
        }
    }
}
