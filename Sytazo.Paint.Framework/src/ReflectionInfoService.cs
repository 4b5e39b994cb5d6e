/*
 * Builds the preset reflection settings chosen by a ReflectionType. Every preset has opacity 0.35
 * and a vertical black opacity mask that stays transparent up to a start offset, then ramps to
 * opaque at the bottom. The presets differ only in OffsetY (0, 4 or 8) and in that start offset
 * (0.8, 0.5 or 0.3). Each call creates a new info and a new brush, so a caller can change what it
 * receives without affecting any other element's reflection.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    public static class ReflectionInfoService
    {
        /// <summary>
        /// Maps each of the nine listed types to its own factory; ReflectionType.None, or any other
        /// value outside the switch, leaves info null.
        /// </summary>
        public static ReflectionInfo GetReflectionInfo(ReflectionType reflectionType)
        {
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

            // Unlisted types return null before any type is stamped.
            if (info == null)
            {
                return null;
            }
            // The factories leave ReflectionType unset, so it is stamped here from the requested
            // value.
            info.ReflectionType = reflectionType;
            return info;
        }

        /// <summary>
        /// Plain presets keep the mask transparent until 0.8 of its height, so only the last fifth
        /// fades in. That opaque end lies at the bottom of the unflipped rectangle, which
        /// CreateReflection's flip places next to the mirror line. This preset has no gap.
        /// </summary>
        private static ReflectionInfo Create0PtInfo()
        {
            ReflectionInfo info = new ReflectionInfo
            {
                OffsetY = 0,
                OpacityMask = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(0, 1),
                    GradientStops = {new GradientStop
                    {
                        // Only alpha matters in an opacity mask, so the ramp goes from fully
                        // hidden (alpha 0) to fully shown (alpha 255).
                        Color = new Color{A = 0,R = 0,G = 0,B = 0},
                        Offset = 0.8
                    },new GradientStop
                    {
                        Color = new Color{A = 255,R = 0,G = 0,B = 0},
                        Offset = 1
                    }
                    }
                },
                Opacity = 0.35
            };
            return info;
        }

        /// <summary>
        /// The same 0.8 mask as Create0PtInfo with OffsetY 8, which through CreateReflection's flip
        /// at OffsetY / 2 puts the reflection 8 units below the mirror line.
        /// </summary>
        private static ReflectionInfo Create8PtInfo()
        {
            ReflectionInfo info = new ReflectionInfo
            {
                OffsetY = 8,
                OpacityMask = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(0, 1),
                    GradientStops = {new GradientStop
                    {
                        Color = new Color{A = 0,R = 0,G = 0,B = 0},
                        Offset = 0.8
                    },new GradientStop
                    {
                        Color = new Color{A = 255,R = 0,G = 0,B = 0},
                        Offset = 1
                    }
                    }
                },
                Opacity = 0.35
            };
            return info;
        }


        /// <summary>
        /// Between the two plain presets: the 0.8 mask with a 4-unit gap.
        /// </summary>
        private static ReflectionInfo Create4PtInfo()
        {
            ReflectionInfo info = new ReflectionInfo
            {
                OffsetY = 4,
                OpacityMask = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(0, 1),
                    GradientStops = {new GradientStop
                    {
                        Color = new Color{A = 0,R = 0,G = 0,B = 0},
                        Offset = 0.8
                    },new GradientStop
                    {
                        Color = new Color{A = 255,R = 0,G = 0,B = 0},
                        Offset = 1
                    }}
                },
                Opacity = 0.35
            };
            return info;
        }

        /// <summary>
        /// Half presets start the ramp at 0.5, so the whole lower half of the unflipped rectangle
        /// fades in and more of the reflection shows than with the plain mask. This one has no gap.
        /// </summary>
        private static ReflectionInfo Create0PtHalfInfo()
        {
            ReflectionInfo info = new ReflectionInfo
            {
                OffsetY = 0,
                OpacityMask = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(0, 1),
                    GradientStops = {new GradientStop
                    {
                        Color = new Color{A = 0,R = 0,G = 0,B = 0},
                        Offset = 0.5
                    },new GradientStop
                    {
                        Color = new Color{A = 255,R = 0,G = 0,B = 0},
                        Offset = 1
                    }}
                },
                Opacity = 0.35
            };
            return info;
        }

        /// <summary>
        /// The 0.5 mask with a 4-unit gap below the mirror line.
        /// </summary>
        private static ReflectionInfo Create4PtHalfInfo()
        {
            ReflectionInfo info = new ReflectionInfo
            {
                OffsetY = 4,
                OpacityMask = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(0, 1),
                    GradientStops = {new GradientStop
                    {
                        Color = new Color{A = 0,R = 0,G = 0,B = 0},
                        Offset = 0.5
                    },new GradientStop
                    {
                        Color = new Color{A = 255,R = 0,G = 0,B = 0},
                        Offset = 1
                    }}
                },
                Opacity = 0.35
            };
            return info;
        }

        /// <summary>
        /// The 0.5 mask with an 8-unit gap below the mirror line.
        /// </summary>
        private static ReflectionInfo Create8PtHalfInfo()
        {
            ReflectionInfo info = new ReflectionInfo
            {
                OffsetY = 8,
                OpacityMask = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(0, 1),
                    GradientStops = {new GradientStop
                    {
                        Color = new Color{A = 0,R = 0,G = 0,B = 0},
                        Offset = 0.5
                    },new GradientStop
                    {
                        Color = new Color{A = 255,R = 0,G = 0,B = 0},
                        Offset = 1
                    }}
                },
                Opacity = 0.35
            };
            return info;
        }

        /// <summary>
        /// All presets start the ramp at 0.3, so 70 percent of the height fades in, the most
        /// visible of the three masks. This one has no gap.
        /// </summary>
        private static ReflectionInfo Create0PtAllInfo()
        {
            ReflectionInfo info = new ReflectionInfo
            {
                OffsetY = 0,
                OpacityMask =
                    new LinearGradientBrush
                    {
                        StartPoint = new Point(0, 0),
                        EndPoint = new Point(0, 1),
                        GradientStops = {new GradientStop
                        {
                            Color = new Color{A = 0,R = 0,G = 0,B = 0},
                            Offset = 0.3
                        },new GradientStop
                        {
                            Color = new Color{A = 255,R = 0,G = 0,B = 0},
                            Offset = 1
                        }}
                    },
                Opacity = 0.35
            };
            return info;
        }


        /// <summary>
        /// The 0.3 mask with a 4-unit gap below the mirror line.
        /// </summary>
        private static ReflectionInfo Create4PtAllInfo()
        {
            ReflectionInfo info = new ReflectionInfo
            {
                OffsetY = 4,
                OpacityMask = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(0, 1),
                    GradientStops = {new GradientStop
                    {
                        Color = new Color{A = 0,R = 0,G = 0,B = 0},
                        Offset = 0.3
                    },new GradientStop
                    {
                        Color = new Color{A = 255,R = 0,G = 0,B = 0},
                        Offset = 1
                    }}
                },
                Opacity = 0.35
            };
            return info;
        }


        /// <summary>
        /// The 0.3 mask with an 8-unit gap, the largest offset combined with the most visible mask.
        /// </summary>
        private static ReflectionInfo Create8PtAllInfo()
        {
            ReflectionInfo info = new ReflectionInfo
            {
                OffsetY = 8,
                OpacityMask = new LinearGradientBrush

                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(0, 1),
                    GradientStops = {new GradientStop
                    {
                        Color = new Color{A = 0,R = 0,G = 0,B = 0},
                        Offset = 0.3
                    },new GradientStop
                    {
                        Color = new Color{A = 255,R = 0,G = 0,B = 0},
                        Offset = 1
                    }}
                },
                Opacity = 0.35
            };
            return info;
        }
    }
}
