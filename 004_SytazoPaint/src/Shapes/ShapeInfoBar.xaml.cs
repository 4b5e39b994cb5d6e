/*
 * A small window that shows a bound InfoText next to a screen point. _isShowed records whether it
 * is visible, so repeated SetLocation calls only move it and HideWindow hides it only once. After
 * the first show, focus goes back to the owner window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Sytazo.Windows.Controls.Common;
using Sytazo.Windows.Utils;
using static System.Math;

namespace Sytazo.Paint.Shapes
{
    /// <summary>
    /// ShapeInfoBar.xaml 的交互逻辑
    /// </summary>
    public partial class ShapeInfoBar
    {      
        public string InfoText
        {
            get { return (string)GetValue(TipTextProperty); }
            set { SetValue(TipTextProperty,value); }
        }  

        /// <summary>
        /// It is registered as InfoText, the name bindings use, with a default of null.
        /// </summary>
        public static readonly DependencyProperty TipTextProperty =
           DependencyProperty.Register("InfoText", typeof(string), typeof(ShapeInfoBar), new PropertyMetadata(null));

        private bool _isShowed; 

        public ShapeInfoBar()
        {
            InitializeComponent();
            // Making the window its own DataContext lets bindings without an explicit source
            // resolve against its properties.
            DataContext = this; 
            _isShowed = false;
        }        

        public void SetLocation(Point point)
        {
            // Coordinates outside the int range, infinities and NaN (whose comparisons are all
            // false) are ignored, and the window stays where it is.
            if (!IsNeededNum(point.X) || !IsNeededNum(point.Y))
            {
                return;
            }
            // The window is placed 20 units to the right of and below the point.
            Left = point.X + 20;
            Top = point.Y + 20;
            if (_isShowed)
            {
                return;
            }                
            _isShowed = true;
            Show();
            if (Owner != null)
            {
                Owner.Focus();
            }            
        }

        private bool IsNeededNum(double x)
        {
            return x > int.MinValue && x < int.MaxValue;
        }       

        public void HideWindow()
        {
            if (!_isShowed)
            {
                return; 
            }
            _isShowed = false;
            Hide();
        }
    }
    
}
