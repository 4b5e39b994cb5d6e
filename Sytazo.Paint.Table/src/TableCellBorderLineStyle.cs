/*
 * Holds the pen settings for one cell edge as nullable, change-notifying properties, where null
 * means not set. IsValid (Stroke and Thickness both set) decides whether TableBorderContainer
 * builds a pen from the style or falls back to the skin's pen. IsEmpty (all ten settings null)
 * makes Clone return a bare instance and ToSaveInfo return null. Equals compares all ten settings,
 * routing the dash style and brush through their own comparers, and ToSaveInfo persists only
 * stroke and thickness.
 */
using System.Windows;
using System.Windows.Media;

using Sytazo.Paint.Table.Utils;
using Sytazo.Paint.Table.Extensions;
using System;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// CompoundLineType已提供
    /// MiterLimit   --->_StrokeMiterLimit
    /// StartLineCap --->Pen.StartLineCap
    /// EndLineCap   --->Pen.EndLineCap
    /// DashCap      --->Pen.DashCap
    /// LineJoin     --->_JoinStyle
    /// Round        -->  无对应
    /// </summary>
    public class TableCellBorderLineStyle : NotifyBase, IEquatable<TableCellBorderLineStyle>
    {
        private CompoundLineType? _compoundLine;

        /// <summary>
        /// 线型
        /// </summary>
        public CompoundLineType? CompoundLineType
        {
            get
            {
                return _compoundLine;
            }
            set
            {
                // object.Equals treats two nulls or two equal boxed values as the same, so
                // assigning the current value raises no PropertyChanged; every setter below
                // follows this pattern.
                if (!object.Equals(_compoundLine, value))
                {
                    _compoundLine = value;
                    this.RaisePropertyChanged("CompoundLineType");
                }
            }
        }

        private bool? _round;

        /// <summary>
        /// 尖角 为Round  直角 为Bevel 
        /// </summary>
        public bool? Round
        {
            get
            {
                return _round;
            }
            set
            {
                if (!object.Equals(_round, value))
                {
                    _round = value;
                    this.RaisePropertyChanged("Round");
                }
            }
        }

        private double? _miterLimit;

        /// <summary>
        /// 斜切限制
        /// </summary>
        public double? MiterLimit
        {
            get
            {
                return _miterLimit;
            }
            set
            {
                if (!object.Equals(_miterLimit, value))
                {
                    _miterLimit = value;
                    this.RaisePropertyChanged("MiterLimit");
                }
            }
        }

        private PenLineCap? _startLineCap;

        /// <summary>
        /// 起始点的类型
        /// </summary>
        public PenLineCap? StartLineCap
        {
            get
            {
                return _startLineCap;
            }
            set
            {
                if (!object.Equals(_startLineCap, value))
                {
                    _startLineCap = value;
                    this.RaisePropertyChanged("StartLineCap");
                }
            }
        }

        private PenLineCap? _endLineCap;

        /// <summary>
        /// 结束点的类型
        /// </summary>
        public PenLineCap? EndLineCap
        {
            get
            {
                return _endLineCap;
            }
            set
            {
                if (!object.Equals(_endLineCap, value))
                {
                    _endLineCap = value;
                    this.RaisePropertyChanged("EndLineCap");
                }
            }
        }

        private PenLineCap? _dashCap;

        /// <summary>
        /// 虚线类型
        /// </summary>
        public PenLineCap? DashCap
        {
            get
            {
                return _dashCap;
            }
            set
            {
                if (!object.Equals(_dashCap, value))
                {
                    _dashCap = value;
                    this.RaisePropertyChanged("DashCap");
                }
            }
        }

        private PenLineJoin? _lineJoin;

        /// <summary>
        /// 相邻线的相交样式
        /// </summary>
        public PenLineJoin? LineJoin
        {
            get
            {
                return _lineJoin;
            }
            set
            {
                if (!object.Equals(_lineJoin, value))
                {
                    _lineJoin = value;
                    this.RaisePropertyChanged("LineJoin");
                }
            }
        }

        private DashStyle _dashStyle;

        /// <summary>
        /// 线的样式
        /// </summary>
        public DashStyle DashStyle
        {
            get
            {
                return _dashStyle;
            }
            set
            {
                // DashStyle and Stroke are DependencyObjects, whose Equals is reference equality,
                // so assigning a different instance with identical settings still raises
                // PropertyChanged.
                if (!object.Equals(_dashStyle, value))
                {
                    _dashStyle = value;
                    this.RaisePropertyChanged("DashStyle");
                }
            }
        }

        /// <summary>
        /// 线的颜色
        /// </summary>
        private Brush _stroke;
        public Brush Stroke
        {
            get
            {
                return _stroke;
            }
            set
            {
                if (!object.Equals(_stroke, value))
                {
                    _stroke = value;
                    this.RaisePropertyChanged("Stroke");
                }
            }
        }

        private double? _thickness;

       
        /// <summary>
        /// 线的宽度
        /// </summary>
        public double? Thickness
        {
            get
            {
                return _thickness;
            }
            set
            {
                if (!object.Equals(_thickness, value))
                {
                    _thickness = value;
                    this.RaisePropertyChanged("Thickness");
                }
            }
        }


        public TableCellBorderLineStyle Clone()
        {
            // An empty style yields a new empty one; no settings need copying.
            if (IsEmpty)
            {
                return new TableCellBorderLineStyle();
            }
            var newStyle = new TableCellBorderLineStyle()
            {
                CompoundLineType = CompoundLineType,
                Round = Round,
                MiterLimit = MiterLimit,
                StartLineCap = StartLineCap,
                EndLineCap = EndLineCap,
                DashCap = DashCap,
                LineJoin = LineJoin,
                Thickness = Thickness,
            };
            // A frozen Freezable cannot change, so sharing it is enough. An unfrozen brush or dash
            // style is cloned so that later edits through either style do not reach the other.
            if (Stroke?.IsFrozen == true)
            {
                newStyle.Stroke = Stroke;
            }
            else
            {
                newStyle.Stroke = Stroke?.Clone();
            }

            if (DashStyle?.IsFrozen == true)
            {
                newStyle.DashStyle = DashStyle;
            }
            else
            {
                newStyle.DashStyle = DashStyle?.Clone();
            }
            return newStyle;
        }
        public bool Equals(TableCellBorderLineStyle line)
        {
            var comparer = new DashStyleComparer();
            // A null argument is never equal, even when this style is empty.
            if (line == null)
            {
                return false;
            }

            // The nullable values compare by value. DashStyle goes through DashStyleComparer and
            // Stroke through Converter.AreEquals instead of the reference equality their own
            // Equals gives.
            return object.Equals(this.CompoundLineType, line.CompoundLineType)
            && object.Equals(this.Round, line.Round)
            && object.Equals(this.MiterLimit, line.MiterLimit)
            && object.Equals(this.StartLineCap, line.StartLineCap)
            && object.Equals(this.EndLineCap, line.EndLineCap)
            && object.Equals(this.DashCap, line.DashCap)
            && object.Equals(this.LineJoin, line.LineJoin)
            && comparer.Equals(this.DashStyle, line.DashStyle)
            && Sytazo.Windows.TextEditorPlus.Utils.Converter.AreEquals(this.Stroke, line.Stroke)
            && object.Equals(this.Thickness, line.Thickness);
        }

        public bool IsEmpty
        {
            get
            {
                // True only when all ten settings are null; Clone and ToSaveInfo use it to return
                // early.
                if (CompoundLineType != null
                    || Round != null
                    || MiterLimit != null
                    || StartLineCap != null
                    || EndLineCap != null
                    || DashCap != null
                    || LineJoin != null
                    || DashStyle != null
                    || Stroke != null
                    || Thickness != null)
                {
                    return false;
                }
                return true;
            }
        }

        public bool IsValid
        {
            get
            {
                // These are exactly the two settings CreatePen needs to build a pen; any of the
                // others may still be null.
                return !object.Equals(Stroke, null) && !object.Equals(Thickness, null);
            }
        }

        public TableCellOutlineSaveInfo ToSaveInfo()
        {
            // An empty style saves nothing. Otherwise only Stroke and Thickness are written, and
            // the other eight settings are not persisted here.
            if (IsEmpty)
            {
                return null;
            }
            var saveInfo = new TableCellOutlineSaveInfo();
            // Without a Stroke, Foreground is left unassigned. A style that has settings but no
            // Thickness is saved with Thickness 0.0.
            if (!object.Equals(this.Stroke, null))
            {
                saveInfo.Foreground = (Sytazo.Storage.Standard.Brush)this.Stroke;
            }
            if (object.Equals(this.Thickness, null))
            {
                saveInfo.Thickness = 0.0;
            }
            else
            {
                saveInfo.Thickness = this.Thickness.Value;
            }
            return saveInfo;
        }
    }
}
