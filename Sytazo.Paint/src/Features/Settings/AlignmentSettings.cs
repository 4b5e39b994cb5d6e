/*
 * Drawing parameters for alignment guides: the pen for guide lines plus an outward offset and an
 * end length. Every change goes through SetValue from the BoardSettings base.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sytazo.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Elements;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Features.Settings {
    /// <summary>
    /// 元素对齐参数
    /// </summary>
    public class AlignmentSettings : BoardSettings {
        public Pen Pen {
            // Builds a frozen default pen lazily on first read while none is set: a DPI-scaled,
            // rounded 1-unit thickness with square caps. Assigning null makes the next read build
            // a new default.
            get => _pen ??= new Pen(BrushCreator.GetOrCreate("#FF79AC2E"), SnapDrawingExtensions.GetRoundDpiScaledThickness(1d)) {
                StartLineCap = PenLineCap.Square,
                EndLineCap = PenLineCap.Square,
            }.MakeFreeze();

            set => SetValue(ref _pen, value);
        }

        public double LineOutOffset {
            get => _lineOutOffset;
            set => SetValue(ref _lineOutOffset, value);
        }

        public double EndLength {
            get => _endLength;
            set => SetValue(ref _endLength, value);
        }

        private Pen _pen;
        /// <summary>
        /// Both offset and end length start at 5.
        /// </summary>
        private double _lineOutOffset = 5d;
        private double _endLength = 5d;
    }
}
