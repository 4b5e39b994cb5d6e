/*
 * Builds the video control and reacts to source and load changes. The constructor creates the
 * view, applies the shared play button image and sets a 16:9 default size with volume 0.5. A
 * source change closes and discards the adapter, so the next Play builds one for the new source,
 * and then starts reading media info. Loaded may auto-play and watches the owner window, whose
 * closing or hiding closes the video. Unloaded may close the video and stops watching the window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sytazo.Storage;
using Point = System.Windows.Point;
using System.ComponentModel.Design;
using System.Timers;
using Sytazo.IO;
using Sytazo.Paint.Features.Elements;
using Sytazo.Paint.Features.Elements.Geometry3D;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Media.AV_;
using Sytazo.Windows;
using Sytazo.Windows.Controls;
using Sytazo.Windows.Media;
using MediaInfo;

namespace Sytazo.Paint.Media
{
    /// <summary>
    /// 提供视频播放控件
    /// </summary>
    [Transform(PermittedTransforms.FreeRenderTransform)]
    public sealed partial class Video : MediaBase, IMedia, ISavable<VideoSaveInfo>, IPermittedTransform
    {
        #region private properties
        /// <summary>
        /// 如果使用MediaInfo获取视频信息，当此路径下视频大于给定时间，超时直接返回。
        /// 为0时不启用超时线程
        /// 单位：ms
        /// </summary>
        private static readonly double MaxTimeDelay = 0;
        /// <summary>
        /// Static, so the Vmr9 check runs only for the first source set by any Video; later
        /// instances reuse its result.
        /// </summary>
        private static bool _needAdaptSource = true;
        /// <summary>
        /// Passed to the proxy whenever an adapter is created.
        /// </summary>
        private static bool s_useVmr9 = false;
        #endregion

        #region construct

        /// <summary>
        /// 实例化视频控件对象
        /// </summary>
        public Video()
        {
            View = new VideoView(this);
            if (s_globalPlayButtonImage != null)
            {
                View.PlayButtonImage.Source = s_globalPlayButtonImage;
            }
            Children.Add(View);

            HasVideo = true;
            HasAudio = true;
            Unloaded += Video_Unloaded;
            Loaded += Video_Loaded;

            // The default size is 600 wide and 600 / (16 / 9) = 337.5 high.
            AspectRatio = 16.0 / 9;
            Width = MaxVideoSize.Width;
            Height = Width / AspectRatio;
            // Marks stylus presses on the play button handled, so routed handlers further up skip
            // them unless they ask for handled events.
            View.PlayButton.StylusDown += (s, e) => { e.Handled = true; };
            Rotated += Video_Rotated;
            Volume = 0.5;
        }

        /// <summary>
        /// 通过指定的视频相对路径或文件名创建视频控件对象
        /// </summary>
        /// <param name="filePath">视频文件相对路径或文件名</param>
        public Video(string filePath) : this()
        {
            // The Uri constructor needs an absolute path or URI here; a relative string makes it
            // throw.
            var uri = new Uri(filePath);
            CheckVmr9AndSetSource(uri);
        }
        #endregion

        private void CheckVmr9AndSetSource(Uri uri)
        {
            if (_needAdaptSource)
            {
                _needAdaptSource = false;
                s_useVmr9 = VideoHelper.CanUseVmr9(uri);
            }

            // The Vmr9 flag is settled above before the adapted URI becomes the source.
            Source = MediaUriAdapterFactory.AdaptUri(uri);
        }

        protected override Geometry? GetLayoutClip(Size layoutSlotSize)
        {
            // Returning null turns off layout clipping, so content drawn outside the layout slot
            // stays visible.
            return null;
        }

        #region Source

        /// <summary>
        /// 资源改变时触发此方法
        /// </summary>
        protected override void OnSourceChanged()
        {
            //切换视频源时必须释放和重新加载媒体播放
            if (MediaPlayer != null)
            {
                // Close runs while the handlers are still attached and stops the old adapter
                // before it is dropped.
                Close();
                MediaPlayer.Opened -= MediaElement_OnMediaOpened;
                MediaPlayer.Ended -= MediaElement_OnMediaEnded;
                MediaPlayer.Failed -= MediaElement_OnMediaFailed;
                MediaPlayer.StartRendered -= MediaElement_OnStartRendered;
                // The element is removed and MediaPlayer cleared, so Play creates a new adapter
                // for the new source.
                View.LayoutGrid.Children.Remove(MediaPlayer.Element);
                MediaPlayer = null;
            }
            CheckSource();
            if (Source.IsFile)
            {
                FileName = System.IO.Path.GetFileName(Source.LocalPath);
                // Not awaited: it runs synchronously up to the rotation lookup, including the wait
                // of up to one second.
                InitializeMediaInfo();
            }
        }
        #endregion

        #region private method

        /// <summary>
        /// 视频控件释放时触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Video_Unloaded(object sender, RoutedEventArgs e)
        {
            // The video keeps playing when unloaded only if it sits on a slide and its unload
            // behavior is not Close.
            if (Slide.GetSlide(this) == null || UnloadedBehavior == MediaUnloadedBehavior.Close)
            {
                Close();
            }
            if (Application.Current == null || _ownerWindow == null)  
            {
                return;
            }
            
            // VideoView Unloaded 事件不能保证稳定触发，所以用 Window 生命周期作为兜底逻辑
            _ownerWindow.Closed -= OwnerWindow_Closed;
            _ownerWindow.IsVisibleChanged -= OwnerWindow_IsVisibleChanged;
            _ownerWindow = null;
        }

        /// <summary>
        /// 视频控件加载时触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Video_Loaded(object sender, RoutedEventArgs e)
        {
            // Auto-play needs both the Play loaded behavior and a visible control.
            if (LoadedBehavior == MediaLoadedBehavior.Play && Visibility == Visibility.Visible)
            {
                Play();
            }

            // Null when the control is not hosted in a Window, in which case no window events are
            // watched.
            _ownerWindow = Window.GetWindow(this);
            
            if (_ownerWindow != null)
            {
                // 视频放在 Window 中时，监听关闭事件
                _ownerWindow.Closed += OwnerWindow_Closed;
                _ownerWindow.IsVisibleChanged += OwnerWindow_IsVisibleChanged;
            }
        }
        
        private void OwnerWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only hiding closes the video; showing the window again does nothing.
            if (!((Window)sender).IsVisible)
            {
                Close();
            }
        }
        
        private void OwnerWindow_Closed(object sender, EventArgs e)
        {
            Close();
        }
        #endregion
    }
}
