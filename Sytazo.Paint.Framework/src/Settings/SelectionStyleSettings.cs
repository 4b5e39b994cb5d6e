/*
 * Supplies the color, pens and fill used to draw selections, building each brush and pen lazily
 * from Color and freezing it. Changing Color drops all three cached objects, so the next read
 * rebuilds them in the new color.
 */
using System.Windows.Media;

namespace Sytazo.Paint.Framework.Settings
{
    public class SelectionStyleSettings : BoardSettings
    {
        private Color _color = Color.FromRgb(0, 133, 205);

        public Color Color
        {
            get => _color;
            set
            {
                if (_color != value)
                {
                    // This also discards a pen or fill that was assigned explicitly through the
                    // setters.
                    _rectPen = null;
                    _rectFill = null;
                    _pathPen = null;
                }

                SetValue(ref _color, value);
            }
        }

        private Pen _rectPen;

        public Pen RectPen
        {
            get
            {
                if (_rectPen == null)
                {
                    var brush = new SolidColorBrush(Color);
                    brush.Freeze();
                    // One device-scaled unit thick; WPF dash lengths are multiples of the
                    // thickness, so the pattern is 4 units drawn and 2 units skipped.
                    var thickness = SnapDrawingExtensions.GetRoundDpiScaledThickness(1);
                    _rectPen = new Pen(brush, thickness) {DashCap = PenLineCap.Square, DashStyle = new DashStyle(new DoubleCollection(new[] { 4d, 2 }), 0)};
                    _rectPen.Freeze();
                }

                return _rectPen;
            }
            set => SetValue(ref _rectPen, value);
        }

        private Brush _rectFill;

        public Brush RectFill
        {
            get
            {
                if (_rectFill == null)
                {
                    // Same color as the pen but at 20% opacity.
                    var brush = new SolidColorBrush(Color) {Opacity = 0.2};
                    brush.Freeze();
                    _rectFill = brush;
                }

                return _rectFill;
            }
            // Unlike RectPen, assigning this does not raise PropertyChanged.
            set => _rectFill = value;
        }

        private Pen _pathPen;

        public Pen PathPen
        {
            get
            {
                if (_pathPen == null)
                {
                    var brush = new SolidColorBrush(Color);
                    brush.Freeze();
                    // Zero-length dashes with round caps render as round dots 5 wide whose centres
                    // are 5 apart, one gap of 1 times the thickness.
                    _pathPen = new Pen(brush, 5) { DashCap = PenLineCap.Round, DashStyle = new DashStyle(new[] { 0d, 1 }, -0.5)};
                    _pathPen.Freeze();
                }

                return _pathPen;
            }
            set => _pathPen = value;
        }
    }
}
