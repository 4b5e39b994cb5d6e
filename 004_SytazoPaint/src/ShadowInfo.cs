/*
 * Holds one shadow's settings in either of two forms, chosen by IsDropShadow. A drop shadow is
 * shifted by ArroundOffset in the direction of Angle; a perspective shadow is distorted by
 * ShadowTransform and shifted by OffsetY. Derived properties turn the angle into X and Y shifts
 * and read slant and direction from the matrix. GetSaveInfo and GetShadowInfoFromSaveInfo convert
 * to and from the matching ShadowSaveInfo subclass.
 */
using System;
using System.Windows.Media;

namespace Sytazo.Paint
{
    /// <summary>
    /// 阴影信息。
    /// </summary>
    public class ShadowInfo
    {
        /// <summary>
        /// 阴影变形矩阵。ShadowTransform.Matrix.M21的绝对值为阴影的X方向投影比例系数,负数表示阴影方向和常规阴影方向相反。
        /// 0表示不相互投影。
        /// 变换矩阵的M21或M22为负数时时，需要设置元素的渲染角Angle。
        /// </summary>
        public MatrixTransform ShadowTransform { get; set; }

        /// <summary>
        /// M21表示X方向的的透视变换比例
        /// </summary>
        public double XScale
        {
            get
            {
                if (ShadowTransform == null)
                {
                    return 0;
                }
                // The sign is flipped: M21 = -0.3 gives XScale 0.3 and M21 = 0.3 gives -0.3; no
                // transform gives 0.
                return -ShadowTransform.Matrix.M21;
            }
        }

        /// <summary>
        /// M22大于0表示阴影为上投影
        /// </summary>
        public bool IsUp
        {
            get
            {
                if (ShadowTransform == null)
                {
                    return false;
                }
                // M22 = 0.3 gives true and M22 = -0.2 gives false; zero counts as not up.
                return ShadowTransform.Matrix.M22 > 0;
            }
        }

        /// <summary>
        /// 阴影Y轴偏移
        /// </summary>
        public double OffsetY { get; set; }

        /// <summary>
        /// 是否是环绕投影
        /// </summary>
        public bool IsDropShadow { get; set; }

        /// <summary>
        /// 投影的角度
        /// </summary>
        public double Angle { get; set; }

        /// <summary>
        /// 环绕投影在x轴的偏移值。
        /// </summary>
        public double ArroundOffsetX
        {
            get
            {
                // Angle is in degrees from 12 o'clock, clockwise: offset 4 at 90 gives X = 4, at
                // 180 gives X of about 0 (floating point leaves a tiny residue).
                return ArroundOffset * Math.Sin(Angle * Math.PI / 180);
            }
        }

        /// <summary>
        /// 环绕投影在y轴的偏移值。
        /// </summary>
        public double ArroundOffsetY
        {
            get
            {
                // Negated because WPF's Y axis grows downward: offset 4 at 360 gives Y = -4, an
                // upward shift, and at 180 gives Y = 4.
                return -ArroundOffset * Math.Cos(Angle * Math.PI / 180);
            }
        }

        /// <summary>
        /// 阴影的透明度
        /// </summary>
        public double Opacity { get; set; }

        /// <summary>
        /// 阴影模糊度
        /// </summary>
        public double BlurRadius { get; set; }

        /// <summary>
        /// 阴影填充颜色
        /// </summary>
        public Brush ShadowBrush { get; set; }

        /// <summary>
        /// 环绕投影偏移量,单位：逻辑像素
        /// </summary>
        public double ArroundOffset { get; set; }

        /// <summary>
        /// 阴影类型
        /// </summary>
        public ShadowType ShadowType { get; set; }

        /// <summary>阴影信息。</summary>
        public ShadowInfo()
        {
            // Defaults that the presets in ShadowInfoService keep unless they set their own: black
            // fill, opacity 0.45, blur 8, drop offset 4.
            ShadowBrush = new SolidColorBrush(Colors.Black);
            Opacity = 0.45;
            BlurRadius = 8;
            ArroundOffset = 4;
        }

        /// <summary>
        /// 获取保存信息。
        /// </summary>
        /// <returns>保存信息。</returns>
        public ShadowSaveInfo GetSaveInfo()
        {
            // The form flag picks the saved subclass: drop shadows store angle and offset,
            // perspective shadows store OffsetY and the matrix. ShadowType is saved in neither.
            if (IsDropShadow)
            {
                return new DropShadowSaveInfo()
                {
                    ShadowBrush = (Sytazo.Storage.Standard.Brush)ShadowBrush,
                    Opacity = Opacity,
                    BlurRadius = BlurRadius,
                    Angle = Angle,
                    Offset = ArroundOffset,
                };
            }
            else
            {
                // A missing transform is saved as a null matrix.
                return new PerspectiveShadowSaveInfo()
                {
                    ShadowBrush = (Sytazo.Storage.Standard.Brush)ShadowBrush,
                    Opacity = Opacity,
                    BlurRadius = BlurRadius,
                    OffsetY = OffsetY,
                    ShadowMatrix = ShadowTransform != null
                        ? (Sytazo.Storage.Standard.Matrix)ShadowTransform.Matrix
                        : null,
                };
            }
        }

        /// <summary>
        /// 从保存信息获取阴影信息。
        /// </summary>
        /// <param name="saveInfo">保存信息。</param>
        /// <returns>阴影信息。</returns>
        public static ShadowInfo GetShadowInfoFromSaveInfo(ShadowSaveInfo saveInfo)
        {
            // ShadowType is not restored, so the result reports its default type. Any other
            // subclass, or null, falls through to return null.
            if (saveInfo is DropShadowSaveInfo)
            {
                var info = (DropShadowSaveInfo)saveInfo;
                return new ShadowInfo()
                {
                    ShadowBrush = (Brush)saveInfo.ShadowBrush,
                    Opacity = saveInfo.Opacity,
                    BlurRadius = saveInfo.BlurRadius,
                    ArroundOffset = info.Offset,
                    Angle = info.Angle,
                    IsDropShadow = true,
                };
            }
            else if (saveInfo is PerspectiveShadowSaveInfo)
            {
                var info = (PerspectiveShadowSaveInfo)saveInfo;
                // The saved matrix is cast back to a WPF Matrix and wrapped in a new
                // MatrixTransform.
                return new ShadowInfo()
                {
                    ShadowBrush = (Brush)saveInfo.ShadowBrush,
                    Opacity = saveInfo.Opacity,
                    BlurRadius = saveInfo.BlurRadius,
                    OffsetY = info.OffsetY,
                    ShadowTransform = new MatrixTransform((Matrix)info.ShadowMatrix),
                    IsDropShadow = false,
                };
            }
            return null;
        }
    }
}
