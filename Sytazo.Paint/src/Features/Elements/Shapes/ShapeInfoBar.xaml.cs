/*
 * Floating window that shows InfoText near the pointer. SetLocation places it 20 units right of
 * and below the given point and shows it the first time it is called, and HideWindow hides it.
 * _bIsShowed keeps Show and Hide from running again while the window is already in that state.
 */
using Sytazo.Paint.Framework;
using System.Windows;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// 图形元素内部信息栏。
    /// </summary>
    public partial class ShapeInfoBar : Window
    {
        public ShapeInfoBar()
        {
            InitializeComponent();
            // Setting the window as its own data context lets bindings on it resolve against its
            // own properties, such as InfoText.
            DataContext = this;
            _bIsShowed = false;
        }

        private bool _bIsShowed;

        public void SetLocation(Point point)
        {
            // Both coordinates must lie strictly inside the int range. NaN fails both comparisons
            // and is rejected too, so x = 3e9 or x = NaN leaves the window where it is.
            if (!IsNeededNum(point.X) || !IsNeededNum(point.Y)) return;

            //偏移到靠近鼠标右下角处
            this.Left = point.X + 20;
            this.Top = point.Y + 20;

            // After the first call, later calls only move the window.
            if (_bIsShowed)
                return;

            _bIsShowed = true;
            this.Show();
        }

        private const int MAX_NUM_ALLOWED = int.MaxValue;
        private const int MIN_NUM_ALLOWED = int.MinValue;
        private bool IsNeededNum(double x)
        {
            return x > MIN_NUM_ALLOWED && x < MAX_NUM_ALLOWED;
        }

        public void HideWindow()
        {
            // Returns without calling Hide when the window is not currently shown.
            if (!_bIsShowed)
                return;

            _bIsShowed = false;
            this.Hide();
        }

        public string InfoText
        {
            get { return (string)GetValue(TipTextProperty); }
            set { SetValue(TipTextProperty, value); }
        }
        public static readonly DependencyProperty TipTextProperty =
            DependencyProperty.Register("InfoText", typeof(string), typeof(ShapeInfoBar), new PropertyMetadata(null));
    }
}
