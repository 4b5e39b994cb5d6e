/*
 * Builds a ShadowInfo for each preset ShadowType, creating a new object on every call so callers
 * can change the result without affecting anyone else. Perspective presets set a shear-and-squash
 * matrix with a lighter opacity and a wider blur than the defaults. Drop-shadow presets set only
 * the angle and kind, keeping the default distance, brush, opacity and blur.
 */
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 这阴影特效就很蛋疼。预设比较多时，每次都new一下
    /// </summary>
    public static class ShadowInfoService
    {
        private static ShadowInfo CreateRightUp()
        {
            ShadowInfo info = new ShadowInfo();

            // MatrixTransform takes M11, M12, M21, M22, then the offsets. Here x keeps its scale,
            // M21 = -0.3 shears x by -0.3 times y, and M22 = 0.3 flattens y to 30%, so XScale
            // reads 0.3 and IsUp is true.
            info.ShadowTransform = new MatrixTransform(
                 1, 0,
                 -0.3, 0.3,
                 0, 0);

            info.ShadowType = ShadowType.PerspectiveRightUp;

            info.Opacity = 0.3;
            info.BlurRadius = 20;

            return info;
        }

        private static ShadowInfo CreateLeftUp()
        {
            ShadowInfo info = new ShadowInfo();
             
            // Mirrors the right-up matrix by flipping the sign of M21, so XScale reads -0.3.
            info.ShadowTransform = new MatrixTransform(
                1, 0,
                0.3, 0.3,
                0, 0);

            info.ShadowType = ShadowType.PerspectiveLeftUp;

            info.Opacity = 0.3;
            info.BlurRadius = 20;

            return info;
        }

        private static ShadowInfo CreateRightDown()
        {

            ShadowInfo info = new ShadowInfo();

            // A negative M22 flips the shadow below the element at 20% height, so IsUp is false;
            // the down pair also uses a smaller blur than the up pair.
            info.ShadowTransform = new MatrixTransform(
                 1, 0,
                 -0.3, -0.2,
                 0, 0);

            info.ShadowType = ShadowType.PerspectiveRightDown;

            info.Opacity = 0.3;
            info.BlurRadius = 16;

            return info;
        }

        private static ShadowInfo CreateLeftDown()
        {
            ShadowInfo info = new ShadowInfo();

            info.ShadowTransform = new MatrixTransform(
                1, 0,
                0.3, -0.2,
                0, 0);

            info.ShadowType = ShadowType.PerspectiveLeftDown;
            info.Opacity = 0.3;
            info.BlurRadius = 16;

            return info;
        }

        private static ShadowInfo CreateDown()
        {
            ShadowInfo info = new ShadowInfo();

            // No shear here: y is only flipped and squashed to 8% of its height. The OffsetY of 8
            // is kept alongside and saved with the matrix.
            info.ShadowTransform = new MatrixTransform(
                1, 0,
                0, -0.08,
                0, 0);
            info.OffsetY = 8;
            info.ShadowType = ShadowType.PerspectiveDown;
            info.Opacity = 0.36;
            info.BlurRadius = 24;

            return info;
        }

        private static ShadowInfo CreateArround()
        {
            ShadowInfo info = new ShadowInfo();

            info.IsDropShadow = true;
            // 360° points the same way as 0°, straight up by the default distance, giving (0, -4).
            info.Angle = 360;
            info.ShadowType = ShadowType.Arround;
            return info;
        }

        /// <summary>
        /// 通过ShadowType枚举类型来获取对应的ShadowInfo,类型没有对应预设时，返回空
        /// </summary>
        /// <param name="type">ShadowType类型</param>
        /// <returns></returns>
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
                    return new ShadowInfo { Angle = 135, IsDropShadow = true, ShadowType = type };
                case ShadowType.Arround180:
                    return new ShadowInfo { Angle = 180, IsDropShadow = true, ShadowType = type };
                case ShadowType.Arround225:
                    return new ShadowInfo { Angle = 225, IsDropShadow = true, ShadowType = type };
                // Any type without a case here gives null, so callers must handle a missing
                // preset.
                default: return null;
            } 
        }
    }
}
