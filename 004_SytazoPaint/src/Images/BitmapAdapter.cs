/*
 * Two picture adapters supply the visual that a Picture shows. BitmapAdapter wraps a
 * FlexibleImage, passes its natural size and viewbox straight through, and repoints its file name
 * when the source changes. AnimationImageAdapter hosts a GifAnimation inside a Grid, plays it
 * while the Grid is loaded and stops it on unload. On a source change it discards the old
 * animation, builds a new one for the current file and starts it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Sytazo.Paint.Images
{
    public sealed class BitmapAdapter : PictureAdapter
    {
        protected override FrameworkElement CreatePresenterCore()
        {
#warning 这个类型决定 Picture 对常规图片支持的方式。
            // Created once per Initialize; later file changes reuse this instance through
            // OnSourceChanged instead of building a new presenter.
            return new FlexibleImage
            {
                FileName = FileInfo.FullName
            };
        }

        /// <summary>
        /// The cast only finds the FlexibleImage between Initialize and Terminate; Terminate sets
        /// Presenter to null.
        /// </summary>
        private FlexibleImage Host => (FlexibleImage)Presenter;

        public override Size OriginalSize => Host.NaturalSize;

        /// <summary>
        /// Relative units of the natural size: Picture.Viewbox multiplies by OriginalSize, so (0.5,
        /// 0, 0.5, 1) on a 200x100 image shows the right half, 100x100 pixels.
        /// </summary>
        internal override Rect Viewbox
        {
            get { return Host.Viewbox; }
            set { Host.Viewbox = value; }
        }

        protected override void OnSourceChanged(string oldValue, string newValue)
        {
            // Reached from the base FileInfo setter only when a previous file existed and the full
            // path differs.
            Host.FileName = newValue;
        }
    }

    public sealed class AnimationImageAdapter : PictureAdapter, IMultiFrameImage
    {
        /// <summary>
        /// Null before CreatePresenterCore and after RemoveGifImage; Play and Stop tolerate that
        /// through null-conditional calls.
        /// </summary>
        private GifAnimation _gifAnimation;

        protected override FrameworkElement CreatePresenterCore()
        {
            var presenter = new Grid();

            _gifAnimation = new GifAnimation();
            presenter.Children.Add(_gifAnimation);
            _gifAnimation.Init(FileInfo.FullName, false);

            // Playback follows the Grid entering and leaving a loaded visual tree.
            presenter.Loaded += OnLoaded;
            presenter.Unloaded += OnUnloaded;

            return presenter;
        }

        protected override void OnTerminating()
        {
            // PaintPropertyReducer 复制和删除可能导致同 FrameworkElement 实例被加载到多个已加载的 visual tree 中。
            // 必须调用 RemoveGifImage 让这个被复制的 visual tree 卸载。
            // 当然，另一个复制的 FrameworkElement 已经生成了新的 GifAnimation，可以正常使用。
            RemoveGifImage();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Play();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Stop();
        }

        public void Play()
        {
            _gifAnimation?.Play();
        }

        public void Stop()
        {
            _gifAnimation?.Stop();
        }

        private void LoadGifImage(string fileName)
        {
            var presenter = (Grid)Presenter;
            // Clearing first keeps the Grid holding at most one GifAnimation.
            presenter.Children.Clear();
            _gifAnimation = new GifAnimation();
            presenter.Children.Add(_gifAnimation);
            _gifAnimation.Init(fileName, false);
        }

        private void RemoveGifImage()
        {
            if (_gifAnimation == null)
                return;

            var presenter = (Grid)Presenter;
            // Stop has to run before the field is cleared, because Stop does nothing once it is
            // null.
            Stop();
            _gifAnimation = null;
            presenter.Children.Clear();
        }

        /// <summary>
        /// Reads the current animation's logical size, so it needs _gifAnimation to be set.
        /// </summary>
        public override Size OriginalSize => new Size(_gifAnimation.LogicalWidth, _gifAnimation.LogicalHeight);

        protected override void OnSourceChanged(string oldValue, string newValue)
        {
            RemoveGifImage();

            // FileInfo already holds the new file here, because the base setter assigns it before
            // calling this method.
            LoadGifImage(FileInfo.FullName);

            Play();
        }
    }
}
