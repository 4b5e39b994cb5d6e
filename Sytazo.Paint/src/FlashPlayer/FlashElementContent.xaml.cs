/*
 * Code-behind for a play button that swaps two images on hover and forwards its clicks as
 * PlayButtonClicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Sytazo.Paint.FlashPlayer
{
    /// <summary>
    ///     FlashElementContent.xaml 的交互逻辑
    /// </summary>
    public partial class FlashElementContent
    {
        public FlashElementContent()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Starts with an empty handler, so Invoke needs no null check even when nothing has
        /// subscribed.
        /// </summary>
        public event EventHandler PlayButtonClicked = (sender, args) => { };

        private void PlayButton_OnClick(object sender, RoutedEventArgs e)
        {
            PlayButtonClicked.Invoke(sender, e);
        }

        /// <summary>
        /// Hidden rather than Collapsed keeps the swapped-out image's layout space while it is
        /// invisible.
        /// </summary>
        private void PlayButton_OnMouseEnter(object sender, MouseEventArgs e)
        {
            PlayImage.Visibility = Visibility.Visible;
            FlashImage.Visibility = Visibility.Hidden;
        }

        private void PlayButton_OnMouseLeave(object sender, MouseEventArgs e)
        {
            FlashImage.Visibility = Visibility.Visible;
            PlayImage.Visibility = Visibility.Hidden;
        }
    }
}
