/*
 * Code-behind for the long-press indicator. Position moves it through PositionTransform, Show
 * starts the ShowStoryboard resource and Close stops it. When the storyboard completes,
 * ShowStoryboard_Completed raises WaitEnough, which is how a press held long enough is reported
 * upward.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Sytazo.Paint
{
    public partial class BoardMenuTouchVisualizerControl
    {
        private Point _position;

        private readonly Storyboard _showStoryboard;

        public BoardMenuTouchVisualizerControl()
        {
            this.InitializeComponent();
            // Seeds the cached position from the transform values in markup, so the getter matches
            // what is drawn before any set.
            this._position = new Point(this.PositionTransform.X, this.PositionTransform.Y);
            this._showStoryboard = (Storyboard)this.FindResource("ShowStoryboard");
        }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>The position.</value>
        internal Point Position
        {
            get { return this._position; }
            set
            {
                this.PositionTransform.X = value.X;
                this.PositionTransform.Y = value.Y;
                this._position = value;
            }
        }

        internal void Show()
        {
            this._showStoryboard.Begin();
        }

        internal void Close()
        {
            // Stopping before the end means Completed is not raised, so a cancelled press never
            // reports WaitEnough.
            this._showStoryboard.Stop();
        }

        internal Action WaitEnough { get; set; }

        private void ShowStoryboard_Completed(object sender, EventArgs e)
        {
            this.WaitEnough?.Invoke();
        }
    }
}
