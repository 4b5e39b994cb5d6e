/*
 * Wraps a single GifAnimation as its child and forwards FileName to its FilePath; the file is not
 * read until Play runs.
 */
namespace Sytazo.Windows.Controls;

/// <summary>
/// 显示一个动图文件的元素：<see cref="FileName" /> 指定文件，<see cref="Play" /> 首次调用时读取并播放。
/// </summary>
public class GifImage : System.Windows.Controls.Decorator
{
    public static readonly DependencyProperty FileNameProperty = DependencyProperty.Register(
        nameof(FileName), typeof(string), typeof(GifImage),
        new PropertyMetadata(null, (d, e) => ((GifImage)d).GifAnimation.FilePath = (string)e.NewValue));

    public GifImage()
    {
        // The GifAnimation initializer runs before this body, so the child is never null.
        Child = GifAnimation;
    }

    /// <summary>
    /// 获取或设置动图文件的路径。
    /// </summary>
    public string FileName
    {
        get => (string)GetValue(FileNameProperty);
        set => SetValue(FileNameProperty, value);
    }

    /// <summary>
    /// 获取解码并显示动图的元素。
    /// </summary>
    public GifAnimation GifAnimation { get; } = new();

    /// <summary>
    /// 播放动图；尚未读取文件时先读取。
    /// </summary>
    public void Play()
    {
        // Once the animation is loaded, Play resumes it; with no file name and nothing loaded,
        // Play does nothing.
        if (GifAnimation.IsLoaded)
        {
            GifAnimation.Play();
        }
        else if (!string.IsNullOrEmpty(FileName))
        {
            GifAnimation.Init(true);
        }
    }

    /// <summary>
    /// 停止播放。
    /// </summary>
    public void Stop() => GifAnimation.Stop();
}
