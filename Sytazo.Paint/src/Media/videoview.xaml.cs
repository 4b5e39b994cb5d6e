/*
 * Code-behind for the XAML view of a Video element. The view binds to the video as its
 * DataContext, starts it from the play button, lets callers show or hide that button, and exposes
 * no automation peer.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;

using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework.Controls;

namespace Sytazo.Paint.Media;

/// <summary>
/// VideoView.xaml 的交互逻辑
/// </summary>
public partial class VideoView
{
    private readonly Video _video;

    /// <param name="video">视频播放控件</param>
    public VideoView([NotNull] Video video)
    {
        // The null check runs before InitializeComponent, so a null video fails before any XAML
        // loads.
        _video = video ?? throw new ArgumentNullException(nameof(video));

        InitializeComponent();
        DataContext = video;
    }

    private void PlayButton_OnClick(object sender, RoutedEventArgs e)
    {
        _video.Play();
    }

    /// <summary>
    /// 隐藏播放按钮
    /// </summary>
    public void HidePlayButton()
    {
        PlayButton.Visibility = Visibility.Hidden;
    }

    /// <summary>
    /// 显示播放按钮
    /// </summary>
    public void ShowPlayButton()
    {
        PlayButton.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// 播放按钮是否可见
    /// </summary>
    /// <returns>如果播放按钮可见返回true，否则返回false</returns>
    public bool IsPlayButtonVisible
    {
        get => PlayButton.Visibility == Visibility.Visible;
    }

    protected override AutomationPeer OnCreateAutomationPeer()
    {
        // Returning null leaves this control without its own automation peer.
        return null;
    }
}
