/*
 * Holds one set of drawing settings as change-notifying properties: ink color, thickness, opacity,
 * type and brush image, eraser size, figure colors and outline width, and the alignment threshold.
 * Every setter returns early on an equal value, stores the new value, writes it into AttachedState
 * when one is set, then raises PropertyChanged. In the other direction, a change raised by the
 * attached state is copied back into this one by reflection, so two linked states follow each
 * other. The early return on equal values is what ends that round trip. UpdateState copies the
 * settable values from another instance through these same setters.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sytazo.Paint.Inks;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint
{

    /// <summary>
    /// 画板的状态
    /// </summary>
    public class BoardState : INotifyPropertyChanged
    {
        /// <summary>
        /// Goose 红色
        /// </summary>
        public static readonly Color DefaultRedColor = Color.FromRgb(255, 16, 0);

        /// <summary>
        /// Goose 白色
        /// </summary>
        public static readonly Color DefaultWhiteColor = Colors.White;
        
        private BoardState _attachedState;
        public BoardState AttachedState {
            get { return _attachedState; }
            // Switching to another state first unsubscribes from the previous one, so that state
            // stops writing into this one. Assigning a state copies no values; values flow only on
            // later changes.
            set {
                if (_attachedState != null) {
                    _attachedState.PropertyChanged -= AttachedState_PropertyChanged;
                }

                _attachedState = value;
                if (_attachedState != null) {
                    _attachedState.PropertyChanged += AttachedState_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Copies the property named by the event from the attached state onto this instance, using
        /// reflection and the matching setter. It then raises the change here as well, even when
        /// the setter returned early because the value was already equal. The event's name has to
        /// match a public settable property on both types; a name that matches none leaves
        /// sourceProp or targetProp null, and the call throws. Example: when the attached
        /// InkThickness becomes 5, this InkThickness is set to 5, and PropertyChanged plus
        /// BoardPenSizeChanged fire here.
        /// </summary>
        private void AttachedState_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            var sourceProp = GetType().GetProperty(e.PropertyName);
            var targetProp = AttachedState.GetType().GetProperty(e.PropertyName);
            sourceProp.SetValue(this, targetProp.GetValue(AttachedState, null), null);
            OnPropertyChanged(e.PropertyName);
        }


        /// <summary>
        /// Raised in addition to PropertyChanged, and only when InkColor changes;
        /// BoardPenSizeChanged below does the same for InkThickness.
        /// </summary>
        public event PropertyChangedEventHandler BoardPenColorChanged;

        public event PropertyChangedEventHandler BoardPenSizeChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            // The general event fires first, and the two pen events follow only for their property
            // names, so PropertyChanged listeners are always notified before the specific ones.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            if (propertyName == nameof(InkColor)) BoardPenColorChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            if (propertyName == nameof(InkThickness)) BoardPenSizeChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Copies eleven settings from newState through the public setters, so each value that
        /// differs raises its own notification and is forwarded to AttachedState, while unchanged
        /// values stay silent. AttachedState itself is not copied, and a null newState throws at
        /// the first read.
        /// </summary>
        public void UpdateState(BoardState newState) {
            FigureBackground = newState.FigureBackground;
            FigureForeground = newState.FigureForeground;
            FigureStrokeThickness = newState.FigureStrokeThickness;
            InkColor = newState.InkColor;
            InkThickness = newState.InkThickness;
            EnLargeInkThickness = newState.EnLargeInkThickness;
            InkType = newState.InkType;
            PointEraserSize = newState.PointEraserSize;
            AlignmentThreshold = newState.AlignmentThreshold;
            InkImage = newState.InkImage;
            InkOpacity = newState.InkOpacity;
        }

        /// <summary>
        /// 墨迹透明度
        /// </summary>
        private byte _inkOpacity = 128;
        /// <summary>
        /// Stored as a byte, so the value ranges from 0 to 255; the default of 128 sits near the
        /// middle.
        /// </summary>
        public byte InkOpacity {
            get { return _inkOpacity; }
            set {
                if (value.Equals(_inkOpacity)) return;
                _inkOpacity = value;
                if (AttachedState != null) AttachedState.InkOpacity = _inkOpacity;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// 画刷印记
        /// </summary>
        private BitmapImage _inkImage = new BitmapImage();
        public BitmapImage InkImage {
            get { return _inkImage; }
            set {
                // Equals on two BitmapImage objects compares references, so assigning a different
                // image object counts as a change even if it shows the same picture.
                if (Equals(value, _inkImage)) return;
                _inkImage = value;
                if (AttachedState != null) AttachedState.InkImage = _inkImage;
                OnPropertyChanged();
            }
        }

        private InkType _inkType;
        public InkType InkType {
            get { return _inkType; }
            set {
                if (value.Equals(_inkType)) return;
                _inkType = value;
                if (AttachedState != null) AttachedState.InkType = InkType;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 墨迹笔画的放大厚度
        /// </summary>
        private double _enLargeInkThickness = 47d;

        public double EnLargeInkThickness {
            get { return _enLargeInkThickness; }
            set {
                if (value.Equals(_enLargeInkThickness)) return;
                _enLargeInkThickness = value;
                if (AttachedState != null) AttachedState.EnLargeInkThickness = EnLargeInkThickness;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 墨迹笔画的厚度
        /// </summary>
        private double _inkThickness = 3d;

        public double InkThickness {
            get { return _inkThickness; }
            set {
                if (value.Equals(_inkThickness)) return;
                _inkThickness = value;
                if (AttachedState != null) AttachedState.InkThickness = InkThickness;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 墨迹颜色
        /// </summary>
        private Color _inkColor = DefaultRedColor;
        
        public Color InkColor {
            get { return _inkColor; }
            set {
                // Color.Equals compares channel values, so DefaultRedColor rebuilt as 255, 16, 0
                // is not treated as a change.
                if (value.Equals(_inkColor)) return;
                _inkColor = value;
                if (AttachedState != null) AttachedState.InkColor = _inkColor;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 橡皮的大小
        /// </summary>
        private Size _pointEraserSize = new Size(60, 90d);

        public Size PointEraserSize {
            get { return _pointEraserSize; }
            set {
                if (value.Equals(_pointEraserSize)) return;
                _pointEraserSize = value;
                if (AttachedState != null) AttachedState.PointEraserSize = PointEraserSize;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 图形填充色
        /// </summary>
        private Color _figureForeground = Colors.Black;

        public Color FigureForeground {
            get { return _figureForeground; }
            set {
                if (value.Equals(_figureForeground)) return;
                _figureForeground = value;
                if (AttachedState != null) AttachedState.FigureForeground = _figureForeground;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 图形背景色
        /// </summary>
        private Color _figureBackground = Colors.Transparent;

        public Color FigureBackground {
            get { return _figureBackground; }
            set {
                if (value.Equals(_figureBackground)) return;
                _figureBackground = value;
                if (AttachedState != null) AttachedState.FigureBackground = _figureBackground;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 图形轮廓宽度
        /// </summary>
        private double _figureStrokeThickness = 3d;

        public double FigureStrokeThickness {
            get { return _figureStrokeThickness; }
            set {
                // double.Equals treats NaN as equal to NaN, so assigning NaN twice notifies only
                // once.
                if (value.Equals(_figureStrokeThickness)) return;
                _figureStrokeThickness = value;
                if (AttachedState != null) AttachedState.FigureStrokeThickness = _figureStrokeThickness;
                OnPropertyChanged();
            }
        }
        

        /// <summary>
        /// 对齐阈值
        /// </summary>
        private double _alignmentThreshold = 5d;

        /// <summary>
        /// 对齐阈值
        /// </summary>
        public double AlignmentThreshold {
            get { return _alignmentThreshold; }
            set {
                if (value.Equals(_alignmentThreshold)) return;
                _alignmentThreshold = value;
                if (AttachedState != null) AttachedState.AlignmentThreshold = _alignmentThreshold;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Raised for every property change, whether set directly or pulled in from AttachedState.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
