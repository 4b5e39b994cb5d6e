/*
 * Maps each ReflectionType preset to a newly built ReflectionInfo. The nine presets combine a
 * vertical offset of 0, 4 or 8 with one of three opacity masks. In the plain, Half and All
 * variants the ramp from transparent to opaque begins at 80, 50 or 30 percent of the mask's
 * height. Every preset has an overall opacity of 0.35. Each call creates new objects, including
 * the brush, so a caller can change the result without affecting other elements.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint
{
    /// <summary>倒影信息服务。</summary>
    public static class ReflectionInfoService
    {
        /// <summary>从倒影类型获取倒影信息。</summary>
        /// <param name="reflectionType">倒影类型。</param>
        /// <returns>返回倒影类型对应的倒影信息。</returns>
        public static ReflectionInfo GetReflectionInfo(ReflectionType reflectionType)
        {
            // Stays null for None or any value without a case, and the method then returns null.
            ReflectionInfo info = null;
            switch (reflectionType)
            {
            case ReflectionType.Reflection0Pt:
                info = Create0PtInfo();
                break;
            case ReflectionType.Reflection4Pt:
                info = Create4PtInfo();
                break;
            case ReflectionType.Reflection8Pt:
                info = Create8PtInfo();
                break;
            case ReflectionType.Reflection0PtHalf:
                info = Create0PtHalfInfo();
                break;
            case ReflectionType.Reflection4PtHalf:
                info = Create4PtHalfInfo();
                break;
            case ReflectionType.Reflection8PtHalf:
                info = Create8PtHalfInfo();
                break;
            case ReflectionType.Reflection0PtAll:
                info = Create0PtAllInfo();
                break;
            case ReflectionType.Reflection4PtAll:
                info = Create4PtAllInfo();
                break;
            case ReflectionType.Reflection8PtAll:
                info = Create8PtAllInfo();
                break;
            }

            if (info == null) return null;

            // Set once here, so the factories need not set it.
            info.ReflectionType = reflectionType;
            return info;
        }

        /// <summary>创建0Pt倒影信息。</summary>
        /// <returns>返回倒影信息。</returns>
        private static ReflectionInfo Create0PtInfo()
        {
            // All nine masks share this shape and differ only in the first stop's offset.
            // StartPoint (0,0) to EndPoint (0,1), in the brush's default relative coordinates,
            // runs top to bottom. An opacity mask uses only alpha, so the black colour has no
            // effect. WPF extends the first stop, so alpha is 0 above 0.8, about 128 at 0.9 and
            // 255 at 1.0. The result is then multiplied by Opacity 0.35.
            return new ReflectionInfo
            {
                OffsetY = 0,
                OpacityMask = new LinearGradientBrush
                {
                    StartPoint = new Point(0d, 0d),
                    EndPoint = new Point(0d, 1d),
                    GradientStops = new GradientStopCollection
                    {
                        new GradientStop(new Color {A = 0, B = 0x00, G = 0x00, R = 0x00}, 0.8),
                        new GradientStop(new Color {A = 255, B = 0x00, G = 0x00, R = 0x00}, 1.0)
                    }
                },
                Opacity = 0.35
            };
        }

        /// <summary>创建8Pt倒影信息。</summary>
        /// <returns>返回倒影信息。</returns>
        private static ReflectionInfo Create8PtInfo()
        {
            // Same mask as the 0Pt preset, with an offset of 8.
            return new ReflectionInfo
            {
                OffsetY = 8,
                OpacityMask = new LinearGradientBrush
                {
                    StartPoint = new Point(0d, 0d),
                    EndPoint = new Point(0d, 1d),
                    GradientStops = new GradientStopCollection
                    {
                        new GradientStop(new Color {A = 0, B = 0x00, G = 0x00, R = 0x00}, 0.8),
                        new GradientStop(new Color {A = 255, B = 0x00, G = 0x00, R = 0x00}, 1.0)
                    }
                },
                Opacity = 0.35
            };
        }

        /// <summary>创建4Pt倒影信息。</summary>
        /// <returns>返回倒影信息。</returns>
        private static ReflectionInfo Create4PtInfo()
        {
            // Same mask as the 0Pt preset, with an offset of 4.
            return new ReflectionInfo
            {
                OffsetY = 4,
                OpacityMask = new LinearGradientBrush
                {
                    StartPoint = new Point(0d, 0d),
                    EndPoint = new Point(0d, 1d),
                    GradientStops = new GradientStopCollection
                    {
                        new GradientStop(new Color {A = 0, B = 0x00, G = 0x00, R = 0x00}, 0.8),
                        new GradientStop(new Color {A = 255, B = 0x00, G = 0x00, R = 0x00}, 1.0)
                    }
                },
                Opacity = 0.35
            };
        }

        /// <summary>创建0Pt局部倒影信息。</summary>
        /// <returns>返回倒影信息。</returns>
        private static ReflectionInfo Create0PtHalfInfo()
        {
            // Half variant: the ramp starts at 0.5, so the upper half of the mask is fully hidden
            // and alpha is about 128 at three quarters of the height.
            return new ReflectionInfo
            {
                OffsetY = 0,
                OpacityMask = new LinearGradientBrush
                {
                    StartPoint = new Point(0d, 0d),
                    EndPoint = new Point(0d, 1d),
                    GradientStops = new GradientStopCollection
                    {
                        new GradientStop(new Color {A = 0, B = 0x00, G = 0x00, R = 0x00}, 0.5),
                        new GradientStop(new Color {A = 255, B = 0x00, G = 0x00, R = 0x00}, 1.0)
                    }
                },
                Opacity = 0.35
            };
        }

        /// <summary>创建4Pt局部倒影信息。</summary>
        /// <returns>返回倒影信息。</returns>
        private static ReflectionInfo Create4PtHalfInfo()
        {
            // Half mask with an offset of 4.
            return new ReflectionInfo
            {
                OffsetY = 4,
                OpacityMask = new LinearGradientBrush
                {
                    StartPoint = new Point(0d, 0d),
                    EndPoint = new Point(0d, 1d),
                    GradientStops = new GradientStopCollection
                    {
                        new GradientStop(new Color {A = 0, B = 0x00, G = 0x00, R = 0x00}, 0.5),
                        new GradientStop(new Color {A = 255, B = 0x00, G = 0x00, R = 0x00}, 1.0)
                    }
                },
                Opacity = 0.35
            };
        }

        /// <summary>创建8Pt局部倒影信息。</summary>
        /// <returns>返回倒影信息。</returns>
        private static ReflectionInfo Create8PtHalfInfo()
        {
            // Half mask with an offset of 8.
            return new ReflectionInfo
            {
                OffsetY = 8,
                OpacityMask = new LinearGradientBrush
                {
                    StartPoint = new Point(0d, 0d),
                    EndPoint = new Point(0d, 1d),
                    GradientStops = new GradientStopCollection
                    {
                        new GradientStop(new Color {A = 0, B = 0x00, G = 0x00, R = 0x00}, 0.5),
                        new GradientStop(new Color {A = 255, B = 0x00, G = 0x00, R = 0x00}, 1.0)
                    }
                },
                Opacity = 0.35
            };
        }

        /// <summary>创建0Pt全透倒影信息。</summary>
        /// <returns>返回倒影信息。</returns>
        private static ReflectionInfo Create0PtAllInfo()
        {
            // All variant: the ramp starts at 0.3, so only the top 30 percent is fully hidden;
            // alpha is about 128 at 65 percent of the height.
            return new ReflectionInfo
            {
                OffsetY = 0,
                OpacityMask = new LinearGradientBrush
                {
                    StartPoint = new Point(0d, 0d),
                    EndPoint = new Point(0d, 1d),
                    GradientStops = new GradientStopCollection
                    {
                        new GradientStop(new Color {A = 0, B = 0x00, G = 0x00, R = 0x00}, 0.3),
                        new GradientStop(new Color {A = 255, B = 0x00, G = 0x00, R = 0x00}, 1.0)
                    }
                },
                Opacity = 0.35
            };
        }

        /// <summary>创建4Pt全透倒影信息。</summary>
        /// <returns>返回倒影信息。</returns>
        private static ReflectionInfo Create4PtAllInfo()
        {
            // All mask with an offset of 4.
            return new ReflectionInfo
            {
                OffsetY = 4,
                OpacityMask = new LinearGradientBrush
                {
                    StartPoint = new Point(0d, 0d),
                    EndPoint = new Point(0d, 1d),
                    GradientStops = new GradientStopCollection
                    {
                        new GradientStop(new Color {A = 0, B = 0x00, G = 0x00, R = 0x00}, 0.3),
                        new GradientStop(new Color {A = 255, B = 0x00, G = 0x00, R = 0x00}, 1.0)
                    }
                },
                Opacity = 0.35
            };
        }

        /// <summary>创建8Pt全透倒影信息。</summary>
        /// <returns>返回倒影信息。</returns>
        private static ReflectionInfo Create8PtAllInfo()
        {
            // All mask with an offset of 8.
            return new ReflectionInfo
            {
                OffsetY = 8,
                OpacityMask = new LinearGradientBrush
                {
                    StartPoint = new Point(0d, 0d),
                    EndPoint = new Point(0d, 1d),
                    GradientStops = new GradientStopCollection
                    {
                        new GradientStop(new Color {A = 0, B = 0x00, G = 0x00, R = 0x00}, 0.3),
                        new GradientStop(new Color {A = 255, B = 0x00, G = 0x00, R = 0x00}, 1.0)
                    }
                },
                Opacity = 0.35
            };
        }
    }
}
