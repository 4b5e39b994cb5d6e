/*
 * Holds one board's drawing settings (ink, eraser, figure, alignment, pantograph ratio and
 * translation) and announces changes through INotifyPropertyChanged. Each setter stores the value,
 * pushes it into AttachedState, then raises PropertyChanged. AttachedState's own notifications
 * come back through AttachedState_PropertyChanged, which copies the named property here by
 * reflection. So attaching one side is enough for changes to flow both ways. The equality check at
 * the top of every setter ends each round trip. UpdateState bulk-copies another state through the
 * same setters. Ink color and ink thickness also raise their own dedicated events.
 */
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sytazo.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// Drawing settings for one board. Setting a property copies it to AttachedState, and changes
    /// in AttachedState are copied back here, so linked boards share their settings.
    /// </summary>
    public class BoardState: INotifyPropertyChanged
    {
        /// <summary>
        /// A byte, so opacity runs from 0 to 255, and 128 starts it at about half.
        /// </summary>
        private byte _inkOpacity = 128;
        /// <summary>
        /// Starts as an empty BitmapImage object rather than null, so the first assigned image, or
        /// null, counts as a change.
        /// </summary>
        private BitmapImage _inkImage = new BitmapImage();
        private double _enLargeInkThickness = 47;
        private double _inkThickness = 3;
        private Color _inkColor = Colors.Black;
        /// <summary>
        /// The default eraser is 90 wide and 135 high.
        /// </summary>
        private Size _pointEraserSize = new Size(45 * 2, 45 * 3);
        private Color _figureForeground = Colors.Black;
        private Color _figureBackground = Colors.Transparent;
        private double _figureStrokeThickness = 3;
        private double _alignmentThreshold = 5;
        /// <summary>
        /// Starts as NaN. double.Equals treats NaN as equal to NaN, so assigning NaN again raises
        /// nothing.
        /// </summary>
        private double _pantographRatio = double.NaN;
        /// <summary>
        /// Default bounds for EnsureRatioIsInRange: 0.1 to 8.
        /// </summary>
        private PantographRatioRange _pantographRatioRange = new PantographRatioRange(0.1, 8);
        private BoardState _attachedState;

        /// <summary>
        /// Attaching copies no current values in either direction. Values only flow when a property
        /// changes later. Reassigning the same state unhooks it and then hooks it again, so the
        /// handler is never subscribed twice.
        /// </summary>
        public BoardState AttachedState
        {
            get { return _attachedState; }
            set
            {
                // Unhook the previous state so its changes stop reaching this one.
                if (_attachedState != null)
                {
                    _attachedState.PropertyChanged -= AttachedState_PropertyChanged;
                }
                _attachedState = value;
                if (_attachedState != null)
                {
                    _attachedState.PropertyChanged += AttachedState_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Copies the changed property from AttachedState by reflection. e.PropertyName must name a
        /// public property with a setter on both objects, or GetProperty returns null and this
        /// throws. The setter also pushes the value back to AttachedState, and its equality check
        /// stops the loop.
        /// </summary>
        private void AttachedState_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Worked trace with A.AttachedState = B: setting B.InkColor to Red raises B's
            // PropertyChanged("InkColor"). This line then finds InkColor on A, and the next lines
            // read Red from B and set it on A. A's setter stores Red and pushes it to B, where the
            // equal value returns at once. A then raises InkColor and BoardPenColorChanged.
            var thisProperty = this.GetType().GetProperty(e.PropertyName);
            // Reads from AttachedState rather than sender, so a change raised by any other
            // subscribed source still copies from the attached state.
            var attachedStateProperty = this.AttachedState.GetType().GetProperty(e.PropertyName);
            // The null index arguments mark a non-indexed property.
            thisProperty.SetValue(this, attachedStateProperty.GetValue(this.AttachedState, null), null);
            // When the value changed, the setter has already raised this, so listeners get it
            // twice.
            OnPropertyChanged(e.PropertyName);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangedEventHandler BoardPenColorChanged;
        public event PropertyChangedEventHandler BoardPenSizeChanged;

        [Sytazo.Windows.Annotations.NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
            // BoardPenColorChanged fires for the ink color and BoardPenSizeChanged for the ink
            // thickness, with the same name as PropertyChanged.
            if (propertyName == nameof(InkColor) && BoardPenColorChanged != null) BoardPenColorChanged(this, new PropertyChangedEventArgs(propertyName));
            if (propertyName == nameof(InkThickness) && BoardPenSizeChanged != null) BoardPenSizeChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Goes through the setters, so each changed value raises its own notification and reaches
        /// AttachedState.
        /// </summary>
        public void UpdateState(BoardState newState)
        {
            // Each assignment raises its notification as soon as it runs, so listeners can see a
            // partly updated state between lines.
            this.FigureBackground = newState.FigureBackground;
            this.FigureForeground = newState.FigureForeground;
            this.FigureStrokeThickness = newState.FigureStrokeThickness;
            this.InkColor = newState.InkColor;
            this.InkThickness = newState.InkThickness;
            this.EnLargeInkThickness = newState.EnLargeInkThickness;
            this.PointEraserSize = newState.PointEraserSize;
            this.AlignmentThreshold = newState.AlignmentThreshold;
            // The ratio is copied before its range and is not checked against either range here.
            this.PantographRatio = newState.PantographRatio;
            this.PantographRatioRange = newState.PantographRatioRange;
            this.Translation = newState.Translation;
            this.IsValueAffectedByPantographRatio = newState.IsValueAffectedByPantographRatio;
            // The image is shared by reference, so both states end up holding the same BitmapImage
            // object.
            this.InkImage = newState.InkImage;
            this.InkOpacity = newState.InkOpacity;
        }

        public byte InkOpacity
        {
            get { return _inkOpacity; }
            set
            {
                // This early return on equal values ends the back-and-forth between two states
                // attached to each other. Every setter below relies on the same check.
                if (value.Equals(_inkOpacity)) return;
                _inkOpacity = value;
                // Runs after the field is stored, so when the attached state pushes the value
                // back, this setter sees an equal value and returns.
                if (AttachedState != null) { AttachedState.InkOpacity = _inkOpacity; }
                OnPropertyChanged(nameof(InkOpacity));
            }
        }

        public BitmapImage InkImage
        {
            get { return _inkImage; }
            set
            {
                // The static object.Equals accepts null on either side. BitmapImage, as a
                // DependencyObject, compares by reference, so a different image object counts as a
                // change even if it loads the same picture.
                if (Equals(value, _inkImage)) return;
                _inkImage = value;
                if (AttachedState != null) { AttachedState.InkImage = _inkImage; }
                OnPropertyChanged(nameof(InkImage));
            }
        }
        public double EnLargeInkThickness
        {
            get { return _enLargeInkThickness; }
            set
            {
                if (value.Equals(_enLargeInkThickness)) return;
                _enLargeInkThickness = value;
                if (AttachedState != null) { AttachedState.EnLargeInkThickness = EnLargeInkThickness; }
                OnPropertyChanged(nameof(EnLargeInkThickness));
            }
        }

        public double InkThickness
        {
            get { return _inkThickness; }
            set
            {
                if (value.Equals(_inkThickness)) return;
                _inkThickness = value;
                // Passes the getter's result, which is the field just stored, so this matches the
                // other setters that pass the field directly.
                if (AttachedState != null) { AttachedState.InkThickness = InkThickness; }
                OnPropertyChanged(nameof(InkThickness));
            }
        }

        public Color InkColor
        {
            get { return _inkColor; }
            set
            {
                if (value.Equals(_inkColor)) return;
                _inkColor = value;
                if (AttachedState != null) { AttachedState.InkColor = _inkColor; }
                OnPropertyChanged(nameof(InkColor));
            }
        }

        /// <summary>
        /// Size is a struct compared by Width and Height, so a new Size with the same numbers
        /// raises nothing.
        /// </summary>
        public Size PointEraserSize
        {
            get { return _pointEraserSize; }
            set
            {
                if (value.Equals(_pointEraserSize)) return;
                _pointEraserSize = value;
                if (AttachedState != null) { AttachedState.PointEraserSize = PointEraserSize; }
                OnPropertyChanged(nameof(PointEraserSize));
            }
        }
        public Color FigureForeground
        {
            get { return _figureForeground; }
            set
            {
                if (value.Equals(_figureForeground)) return;
                _figureForeground = value;
                if (AttachedState != null) { AttachedState.FigureForeground = _figureForeground; }
                OnPropertyChanged(nameof(FigureForeground));
            }
        }

        public Color FigureBackground
        {
            get { return _figureBackground; }
            set
            {
                if (value.Equals(_figureBackground)) return;
                _figureBackground = value;
                if (AttachedState != null) { AttachedState.FigureBackground = _figureBackground; }
                OnPropertyChanged(nameof(FigureBackground));
            }
        }

        public double FigureStrokeThickness
        {
            get { return _figureStrokeThickness; }
            set
            {
                if (value.Equals(_figureStrokeThickness)) return;
                _figureStrokeThickness = value;
                if (AttachedState != null) { AttachedState.FigureStrokeThickness = _figureStrokeThickness; }
                OnPropertyChanged(nameof(FigureStrokeThickness));
            }
        }

        /// <summary>
        /// 对齐距离阈值
        /// </summary>
        public double AlignmentThreshold
        {
            // Stored and propagated as given, with no check on sign or range.
            get { return _alignmentThreshold; }
            set
            {
                if (value.Equals(_alignmentThreshold)) return;
                _alignmentThreshold = value;
                if (AttachedState != null) { AttachedState.AlignmentThreshold = _alignmentThreshold; }
                OnPropertyChanged(nameof(AlignmentThreshold));
            }
        }



        /// <summary>
        /// The setter stores any value, including one outside PantographRatioRange or NaN again.
        /// Keeping the ratio in range is left to whoever sets it.
        /// </summary>
        public double PantographRatio
        {
            get { return _pantographRatio; }
            set
            {
                if (value.Equals(_pantographRatio)) return;
                _pantographRatio = value;
                if (AttachedState != null) { AttachedState.PantographRatio = _pantographRatio; }
                OnPropertyChanged(nameof(PantographRatio));
            }
        }

        /// <summary>
        /// A struct, so assigning it copies Min and Max. Changing the range does not adjust the
        /// current PantographRatio.
        /// </summary>
        public PantographRatioRange PantographRatioRange
        {
            get { return _pantographRatioRange; }
            set
            {
                // The struct's Equals compares Min and Max field by field.
                if (value.Equals(_pantographRatioRange)) return;
                _pantographRatioRange = value;
                if (AttachedState != null)
                {
                    AttachedState.PantographRatioRange = _pantographRatioRange;
                }
                OnPropertyChanged(nameof(PantographRatioRange));
            }
        }

        /// <summary>
        /// Defaults to the zero vector, (0, 0).
        /// </summary>
        private Vector _translation;
        /// <summary>
        /// Defaults to false until set directly or through UpdateState.
        /// </summary>
        private bool _isValueAffectedByPantographRatio;

        public Vector Translation
        {
            get { return _translation; }
            set
            {
                // Vector equality compares X and Y, so only a real move is propagated and raised.
                if (value.Equals(_translation)) return;
                _translation = value;
                if (AttachedState != null) { AttachedState.Translation = _translation; }
                OnPropertyChanged(nameof(Translation));
            }
        }

        public bool IsValueAffectedByPantographRatio
        {
            get { return _isValueAffectedByPantographRatio; }
            set
            {
                if (value.Equals(_isValueAffectedByPantographRatio)) return;
                _isValueAffectedByPantographRatio = value;
                if (AttachedState != null) { AttachedState.IsValueAffectedByPantographRatio = IsValueAffectedByPantographRatio; }
                OnPropertyChanged(nameof(IsValueAffectedByPantographRatio));
            }
        }
    }
}
