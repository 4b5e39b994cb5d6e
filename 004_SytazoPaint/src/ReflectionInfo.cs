/*
 * Holds the settings for one reflection and converts them to and from the storable
 * ReflectionSaveInfo, casting the mask between the WPF and storage brush types.
 */
using System.Windows.Media;

namespace Sytazo.Paint
{
    /// <summary>倒影信息。</summary>
    public class ReflectionInfo
    {
        /// <summary>
        /// 倒影偏移量。
        /// </summary>
        public double OffsetY { get; set; }

        /// <summary>
        /// 倒影透明度。
        /// </summary>
        public double Opacity { get; set; }

        /// <summary>
        /// 倒影附加渐变画刷。
        /// </summary>
        public Brush OpacityMask { get; set; }

        /// <summary>
        /// 倒影类型。
        /// </summary>
        public ReflectionType ReflectionType { get; set; }

        /// <summary>
        /// 获取保存信息。
        /// </summary>
        /// <returns>倒影保存信息。</returns>
        public ReflectionSaveInfo GetSaveInfo()
        {
            // ReflectionSaveInfo has no member for ReflectionType, so only offset, opacity and
            // mask are written.
            return new ReflectionSaveInfo
            {
                Opacity = Opacity,
                OffsetY = OffsetY,
                OpacityMask = (Sytazo.Storage.Standard.Brush)OpacityMask,
            };
        }

        /// <summary>
        /// 从保存信息获取倒影信息。
        /// </summary>
        /// <param name="saveInfo">倒影保存信息。</param>
        /// <returns>倒影信息。</returns>
        public static ReflectionInfo ConvertFromSaveInfo(ReflectionSaveInfo saveInfo)
        {
            // ReflectionType is left at its default, so a loaded reflection does not report the
            // preset it was made from.
            return new ReflectionInfo
            {
                Opacity = saveInfo.Opacity,
                OffsetY = saveInfo.OffsetY,
                OpacityMask = (Brush)saveInfo.OpacityMask,
            };
        }
    }
}
