using System;
using System.Windows;
using System.Windows.Threading;

using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Media;

/// <summary>
/// The media bar of an <see cref="Audio"/>: play/pause and a position slider over the <see cref="IMedia"/> it is
/// given.
/// </summary>
public partial class MediaBar
{
    private readonly IMedia _media;

    /// <summary>
    /// Moves the slider along while the media plays.
    /// </summary>
    private readonly DispatcherTimer _timer = new() { Interval = TimeSpan.FromMilliseconds(250) };

    /// <summary>
    /// True while the bar moves the slider itself, so that only the user's moves seek.
    /// </summary>
    private bool _isUpdatingPosition;

    /// <param name="media">the media the bar plays</param>
    public MediaBar([NotNull] IMedia media)
    {
        _media = media;

        InitializeComponent();
        // Bindings in the bar (the slider's length) resolve against the media itself.
        DataContext = media;
        _timer.Tick += (s, e) => UpdatePosition();
        media.MediaStateChanged += (s, e) => UpdateState();
    }

    private void UpdateState()
    {
        var isPlaying = _media.MediaState == PlayState.Play;
        PlayPauseText.Text = isPlaying ? "❚❚" : "▶";
        _timer.IsEnabled = isPlaying;
        UpdatePosition();
    }

    private void UpdatePosition()
    {
        // While the user drags the thumb, the slider follows the user.
        if (PositionSlider.IsMouseCaptureWithin)
        {
            return;
        }
        _isUpdatingPosition = true;
        PositionSlider.Value = _media.Position.TotalSeconds;
        _isUpdatingPosition = false;
    }

    private void PlayPauseButton_OnClick(object sender, RoutedEventArgs e)
    {
        if (_media.MediaState == PlayState.Play)
        {
            _media.Pause();
        }
        else
        {
            _media.Play();
        }
    }

    private void PositionSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // PlayTo is the media's seek for a progress bar: it plays from the chosen time.
        if (!_isUpdatingPosition)
        {
            _media.PlayTo(TimeSpan.FromSeconds(e.NewValue));
        }
    }
}
