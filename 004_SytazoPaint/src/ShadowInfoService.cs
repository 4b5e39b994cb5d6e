/*
 * Builds a new ShadowInfo for each ShadowType preset, starting from the ShadowInfo constructor's
 * defaults and overriding some of them. Perspective presets set a matrix: its M21 sets the
 * horizontal slant read by XScale, and the sign of M22 sets the direction read by IsUp. Drop
 * presets set only IsDropShadow and an angle, keeping the default offset of 4.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint
{
    /// <summary>
    /// 阴影信息服务。
    /// </summary>
    public static class ShadowInfoService
    {
        /// <summary>
        /// 创建右边上阴影信息。
        /// </summary>
        /// <returns>返回阴影信息。</returns>
        private static ShadowInfo CreateRightUp()
        {
            // XScale reads 0.3 from M21 = -0.3, and IsUp is true since M22 = 0.3; fill and drop
            // offset stay at the defaults.
            return new ShadowInfo
            {
                ShadowTransform = new MatrixTransform(1, 0, -0.3, 0.3, 0, 0),
                ShadowType = ShadowType.PerspectiveRightUp,
                Opacity = 0.30,
                BlurRadius = 20,
            };
        }

        /// <summary>
        /// 创建左边上阴影信息。
        /// </summary>
        /// <returns>返回阴影信息。</returns>
        private static ShadowInfo CreateLeftUp()
        {
            // Mirror of RightUp: M21 = 0.3 gives XScale -0.3.
            return new ShadowInfo
            {
                ShadowTransform = new MatrixTransform(1, 0, 0.3, 0.3, 0, 0),
                ShadowType = ShadowType.PerspectiveLeftUp,
                Opacity = 0.30,
                BlurRadius = 20,
            };
        }

        /// <summary>
        /// 创建右边下阴影信息。
        /// </summary>
        /// <returns>返回阴影信息。</returns>
        private static ShadowInfo CreateRightDown()
        {
            // M22 = -0.2 makes IsUp false; the blur of 16 is lower than the 20 of the up presets.
            return new ShadowInfo
            {
                ShadowTransform = new MatrixTransform(1, 0, -0.3, -0.2, 0, 0),
                ShadowType = ShadowType.PerspectiveRightDown,
                Opacity = 0.3,
                BlurRadius = 16,
            };
        }

        /// <summary>
        /// 创建左边下阴影信息。
        /// </summary>
        /// <returns>返回阴影信息。</returns>
        private static ShadowInfo CreateLeftDown()
        {
            // Mirror of RightDown, with XScale -0.3.
            return new ShadowInfo
            {
                ShadowTransform = new MatrixTransform(1, 0, 0.3, -0.2, 0, 0),
                ShadowType = ShadowType.PerspectiveLeftDown,
                Opacity = 0.3,
                BlurRadius = 16,
            };
        }

        /// <summary>
        /// 创建下阴影信息。
        /// </summary>
        /// <returns>返回阴影信息。</returns>
        private static ShadowInfo CreateDown()
        {
            // No slant (M21 = 0, so XScale 0), facing down, and the only preset here with an
            // OffsetY, set to 8.
            return new ShadowInfo
            {
                ShadowTransform = new MatrixTransform(1, 0, 0, -0.2, 0, 0),
                OffsetY = 8,
                ShadowType = ShadowType.PerspectiveDown,
                Opacity = 0.36,
                BlurRadius = 24,
            };
        }

        /// <summary>
        /// 创建环绕阴影。
        /// </summary>
        /// <returns>环绕阴影。</returns>
        private static ShadowInfo CreateArround()
        {
            // Angle 360 shifts the shadow straight up: with the default offset 4, ArroundOffsetX
            // is about 0 and ArroundOffsetY is -4; opacity and blur keep the defaults 0.45 and 8.
            return new ShadowInfo
            {
                IsDropShadow = true,
                Angle = 360,
                ShadowType = ShadowType.Arround,
            };
        }

        /// <summary>
        /// 获取阴影信息。
        /// </summary>
        /// <param name="type">阴影类型。</param>
        /// <returns>返回阴影信息。</returns>
        public static ShadowInfo GetShadowInfo(ShadowType type)
        {
            switch (type)
            {
            case ShadowType.PerspectiveRightUp:
                return CreateRightUp();
            case ShadowType.PerspectiveLeftUp:
                return CreateLeftUp();
            case ShadowType.PerspectiveRightDown:
                return CreateRightDown();
            case ShadowType.PerspectiveLeftDown:
                return CreateLeftDown();
            case ShadowType.PerspectiveDown:
                return CreateDown();
            case ShadowType.Arround:
                return CreateArround();
            case ShadowType.Arround135:
                // With offset 4, angle 135 shifts by about (2.83, 2.83), 180 by (0, 4) and 225 by
                // about (-2.83, 2.83).
                return new ShadowInfo {Angle = 135, IsDropShadow = true, ShadowType = type};
            case ShadowType.Arround180:
                return new ShadowInfo {Angle = 180, IsDropShadow = true, ShadowType = type};
            case ShadowType.Arround225:
                return new ShadowInfo {Angle = 225, IsDropShadow = true, ShadowType = type};
            default:
                // None and any unlisted value give null.
                return null;
            }
        }
    }
}
