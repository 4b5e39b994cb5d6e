/*
 * Mutable settings for one reflection: its offset below the element, its opacity, its opacity mask
 * and the preset type it came from. ElementEffectService reads OffsetY, Opacity and OpacityMask
 * when building the reflection. The save-info methods convert the first three to and from the
 * storage types.
 */
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    public class ReflectionInfo
    {

        /// <summary>
        /// The full gap between the mirror line and the reflection, because CreateReflection flips
        /// about a line OffsetY / 2 below the bottom.
        /// </summary>
        public double OffsetY
        {
            get
            {
                return offsetY;
            }
            set
            {
                offsetY = value;
            }
        }

        public double Opacity
        {
            get
            {
                return opacity;
            }
            set
            {
                opacity = value;
            }
        }

        public Brush OpacityMask
        {
            get
            {
                return opacityMask;
            }
            set
            {
                opacityMask = value;
            }
        }

        public ReflectionType ReflectionType { get; set; }


        /// <summary>
        /// 获取Y方向偏移
        /// </summary>
        private double offsetY;

        /// <summary>
        /// 获取倒影的透明度
        /// </summary>
        private double opacity;

        /// <summary>
        /// 获取倒影的遮罩
        /// </summary>
        private Brush opacityMask;

        /// <summary>
        /// ReflectionType is not part of the save info; only opacity, offset and mask are written,
        /// the mask through an explicit cast.
        /// </summary>
        public ReflectionSaveInfo GetSaveInfo()
        {
            ReflectionSaveInfo info = new ReflectionSaveInfo();
            info.Opacity = Opacity;
            info.OffsetY = OffsetY;
            info.OpacityMask = (Sytazo.Storage.Standard.Brush)OpacityMask;
            return info;
        }

        /// <summary>
        /// The converted info leaves ReflectionType unset, so it holds the enum's default value.
        /// </summary>
        public static ReflectionInfo ConvertFromSaveInfo(ReflectionSaveInfo saveInfo)
        {
            ReflectionInfo info = new ReflectionInfo();
            info.Opacity = saveInfo.Opacity;
            info.OffsetY = saveInfo.OffsetY;
            info.OpacityMask = (Brush)saveInfo.OpacityMask;
            return info;
        }
    }
}
