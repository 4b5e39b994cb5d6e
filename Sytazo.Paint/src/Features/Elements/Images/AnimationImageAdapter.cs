/*
 * Shows a multi-frame GIF as a picture element. While its presenter Grid is loaded, the Grid holds
 * a playing GifImage; while unloaded, it holds a static FlexibleImage thumbnail of the same file.
 * The GifImage is built early during initialization, so its frame data is ready before the
 * presenter loads. Loaded swaps the GifImage in and plays it, and Unloaded stops it and puts the
 * thumbnail back. A source change drops the old GifImage, builds one for the new file and plays
 * it; termination stops and drops it. This adapter accepts a file only when its frame count is
 * above one.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Sytazo.Windows.Controls;
using Sytazo.Windows.Media;

namespace Sytazo.Paint.Features.Elements.Images;

public sealed class AnimationImageAdapter : PictureAdapter,IMultiFrameImage
{
    private GifImage? _gifImage;
    private FlexibleImage? _thumbnail;

    /// <summary>
    /// Dereferences _gifImage with the null-forgiving operator, so OriginalSize can only be read
    /// after InitGifImage has created it.
    /// </summary>
    private GifAnimation GifAnimation => _gifImage!.GifAnimation;

    private FlexibleImage Thumbnail
    {
        get => _thumbnail!;
        set => _thumbnail = value;
    }


    protected override FrameworkElement CreatePresenterCore()
    {
        // A fresh thumbnail is created for each presenter, so it shows the current file.
        Thumbnail = new FlexibleImage
        {
            FileName = FileInfo!.FullName
        };
        var presenter = new Grid
        {
            Children =
            {
                Thumbnail
            }
        };
        presenter.Loaded += OnLoaded;
        presenter.Unloaded += OnUnloaded;

        return presenter;
    }

    protected override void OnTerminating()
    {
        RemoveGifImage();
    }
    protected override void OnInitialized()
    {
        // 此处调用一次 InitGif 是为了确保在被正确指定图片源信息时能马上知晓其是否为 Gif。（否则需要执行完 PictureAdapter.Initialize() 后才知道，如果原先需要播放动图时，这会带来一点点误差。）
        InitGifImage();
    }
    
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        var presenter = (Grid)Presenter!;

        InitGifImage();

        // Checking the first child means the GifImage is swapped in only when the thumbnail (or
        // anything else) is there, so a repeated Loaded does not add it twice.
        if (!Equals(presenter.Children[0], _gifImage))
        {
            presenter.Children.Clear();
            presenter.Children.Add(_gifImage);
        }

        Play();
    }

    private void InitGifImage()
    {
        // The ??= keeps an existing GifImage, so the calls from OnInitialized and OnLoaded build
        // it only once per source file.
        _gifImage ??= CreateGifImage(FileInfo!.FullName);
    }


    private static GifImage CreateGifImage(string filePath)
    {
        var gifImage = new GifImage();
        gifImage.BeginInit();
        gifImage.FileName = filePath;
        gifImage.EndInit();

        return gifImage;
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        // 卸载时停止动画
        Stop();

        if (!(Thumbnail is not null && Presenter is Grid panel))
        {
            return;
        }

        // 将主显控件设置为图片的缩略图
        panel.Children.Clear();
        panel.Children.Add(Thumbnail);
    }

    protected internal override bool CanHandle(string fileName)
    {
        return CreateGifImage(fileName).GifAnimation.CheckImageCount() > 1; // note：动图才启用该适配器
    }

    public void Play()
    {
        _gifImage?.Play();
    }
    public void Stop()
    {
        _gifImage?.Stop();
    }

    private void LoadGifImage(string fileName)
    {
        Grid presenter = (Grid)Presenter!;
        presenter.Children.Clear();
        FileInfo = new FileInfo(fileName);
        InitGifImage();
        presenter.Children.Add(_gifImage);
        _gifImage!.GifAnimation.Init(false);
    }

    private void RemoveGifImage()
    {
        if (_gifImage is null)
        {
            return;
        }

        Grid presenter = (Grid)Presenter!;
        Stop();
        // Clearing the field lets the next InitGifImage build a fresh GifImage from the current
        // FileInfo.
        _gifImage = null;
        presenter.Children.Clear();
    }

    public override Size OriginalSize => new(GifAnimation.LogicalWidth, GifAnimation.LogicalHeight);

    protected override void OnSourceChanged(string? oldValue, string? newValue)
    {
        RemoveGifImage();
        LoadGifImage(FileInfo!.FullName);
        Play();
    }
}
