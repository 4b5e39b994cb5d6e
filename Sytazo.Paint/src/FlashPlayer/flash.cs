/*
 * Defines a slide element that stands in for a Flash file and opens it in a separate player
 * window. A click on its embedded play button leads to ShowFlashPlayer. That method raises a
 * bubbling Creating event, reports a hotspot event through the injected PostEventAction, and then
 * either opens a new FlashPlayerWindow (raising a Created event) or replays the one already open.
 * The element keeps the open window in a field until that window starts closing. GetSaveInfo and
 * SetSaveInfo move the source, name and size to and from FlashSaveInfo, adapting the URI in
 * opposite directions.
 */
using System;
using System.IO;
using System.Windows;

using Sytazo.Paint.Features.Elements;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Media;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Uri = System.Uri;
using Path = System.IO.Path;
using Size = System.Windows.Size;

namespace Sytazo.Paint.FlashPlayer
{
    using Standard = Sytazo.Storage.Standard;

    /// <summary>
    /// Flash
    /// </summary>
    [Transform((PermittedTransforms)1183489)]
    public class Flash : MultimediaElement, ISavable<FlashSaveInfo>, ITransformSensitive, IPermittedTransform
    {
        /// <summary>
        /// Defaults to true, so the player window opens unless a caller clears this flag.
        /// </summary>
        private bool _isFlashActiveOk = true;
        /// <summary>
        /// Defaults to true, which makes PostEvent use the "Dm_" prefix unless changed.
        /// </summary>
        private bool _isIwb                   = true;
        /// <summary>
        /// Starts as 0x0 until assigned or restored from save info, and GetSaveInfo writes it out
        /// as is.
        /// </summary>
        private Size _flashSize;
        private Window         _flashPlayerOwner = null;
        private FlashPlayerWindow _flashPlayerWindow;
        /// <summary>
        /// Defaults to true, so hotspot ids get a device prefix unless disabled.
        /// </summary>
        private bool _isNeedEventPrefix = true;
        private Action<string> _postEventAction;

        /// <summary>
        /// 构造函数
        /// </summary>
        public Flash()
        {
            // The content child hosts the play button, and its click is routed to ShowFlashPlayer
            // through PlayButton_OnClick.
            FlashElementContent content = new FlashElementContent();
            Children.Add(content);
            content.PlayButtonClicked += PlayButton_OnClick;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public Flash(string filePath) : this(new Uri(filePath))
        {
            
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public Flash(Uri filePath) : this()
        {
            // FileName is taken from the local path, so "C:\a\b.swf" gives "b.swf"; new Uri throws
            // UriFormatException for a relative path string.
            this.Source = filePath;
            this.FileName = Path.GetFileName(filePath.LocalPath);
        }

        /// <summary>
        /// 显示Flash播放器
        /// </summary>
        public void ShowFlashPlayer()
        {
            // 触发创建事件，供业务层做扩展开发，例如修改Flash播放器的样式及集成最近打开记录
            RaiseEvent(new FlashWindowCreatingEventHandlerArgs(FlashWindowCreatingEvent, this));

            // Both the Creating event and this report happen before the IsFlashActiveOk check, so
            // they fire even when no window is opened.
            PostEvent(FlashEventID.FlashPlay);

            if (!this.IsFlashActiveOk)
            {
                return;
            }
            
            // At most one player window is tracked per element; a second call while it is open
            // replays it instead of opening another.
            if (_flashPlayerWindow == null)
            {
                // The dead tip is null when the element is not on a slide, the slide has no
                // FlashDeadSettings, or no creator is set; the creator is invoked once for each
                // new window.
                Slide slide = Slide.GetSlide(this);
                _flashPlayerWindow = new FlashPlayerWindow(this,this.IsIwb)
                {
                    FlashDeadTip = slide?.GetSettings<FlashDeadSettings>()?.DeadTipCreator?.Invoke(),
                };
                // 触发创建事件，供业务层做扩展开发，例如修改Flash播放器的样式及集成最近打开记录
                RaiseEvent(new FlashWindowCreatedEventHandlerArgs(FlashWindowCreatedEvent, this, _flashPlayerWindow));

                // The window is shown only after Created handlers have run, so they can restyle it
                // before it appears.
                this._flashPlayerWindow.Show();
                this._flashPlayerWindow.Closing += (ss, ee) =>
                {
                    // Clearing the field on Closing makes the next ShowFlashPlayer build a fresh
                    // window rather than replay a closing one.
                    _flashPlayerWindow = null;
                };
            }
            else
            {
                _flashPlayerWindow.RePlay();
            }
        }

        /// <summary>
        /// Flash创建事件定义
        /// </summary>
        public delegate void FlashWindowCreatedEventHandler(object sender, FlashWindowCreatedEventHandlerArgs args);
        
        /// <summary>
        /// Flash创建事件
        /// </summary>
        public static readonly RoutedEvent FlashWindowCreatedEvent = EventManager.RegisterRoutedEvent("FlashWindowCreatedEvent", RoutingStrategy.Bubble, typeof(FlashWindowCreatedEventHandler), typeof(Flash));

        /// <summary>
        /// Flash创建事件
        /// </summary>
        public event FlashWindowCreatedEventHandler FlashWindowCreated
        {
            // Backed by the routed event, so handlers on ancestor elements also receive it as it
            // bubbles.
            add { AddHandler(FlashWindowCreatedEvent, value); }
            remove { RemoveHandler(FlashWindowCreatedEvent, value); }
        }

        /// <summary>
        /// Flash创建事件定义
        /// </summary>
        public delegate void FlashWindowCreatingEventHandler(object sender, FlashWindowCreatingEventHandlerArgs args);

        /// <summary>
        /// Flash创建事件
        /// </summary>
        public static readonly RoutedEvent FlashWindowCreatingEvent = EventManager.RegisterRoutedEvent("FlashWindowCreatingEvent", RoutingStrategy.Bubble, typeof(FlashWindowCreatingEventHandler), typeof(Flash));

        /// <summary>
        /// Flash创建事件
        /// </summary>
        public event FlashWindowCreatingEventHandler FlashWindowCreating
        {
            add { AddHandler(FlashWindowCreatingEvent, value); }
            remove { RemoveHandler(FlashWindowCreatingEvent, value); }
        }

        /// <summary>
        /// 是否使用Adobe Azion插件
        /// </summary>
        public bool IsFlashActiveOk
        {
            get => _isFlashActiveOk;
            set => _isFlashActiveOk = value;
        }

        /// <summary>
        /// 是否是IWB设备
        /// </summary>
        public bool IsIwb
        {
            get => _isIwb;
            set => _isIwb = value;
        }

        /// <summary>
        /// Flash尺寸大小
        /// </summary>
        public Size FlashSize
        {
            get => _flashSize;
            set => _flashSize = value;
        }

        /// <summary>
        /// 返回保存信息
        /// </summary>
        public FlashSaveInfo GetSaveInfo()
        {
            // The stored URI is reversed through the adapter factory; SetSaveInfo applies
            // AdaptUri, so a save and load round trip passes through both directions.
            System.Uri uri = MediaUriAdapterFactory.ReverseAdaptUri(this.Source);
            FlashSaveInfo info = new FlashSaveInfo();
            info.Source = (Standard.Uri)uri;
            info.FlashName = this.FileName;
            info.FlashWidth = this.FlashSize.Width;
            info.FlashHeight = this.FlashSize.Height;
            return info;
        }

        /// <summary>
        /// 重新设置保存信息
        /// </summary>
        public void SetSaveInfo(FlashSaveInfo saveInfo)
        {
            // Source is adapted and checked before FileName and FlashSize are restored from the
            // saved values.
            this.Source = MediaUriAdapterFactory.AdaptUri((Uri)saveInfo.Source);
            this.CheckSource();
            this.FileName = saveInfo.FlashName;
            this.FlashSize = new Size(saveInfo.FlashWidth, saveInfo.FlashHeight);
        }

        public void TransformStarted(TransformRoutedEventArgs args)
        {
            
        }

        public void TransformCompleted(TransformRoutedEventArgs args)
        {
            
        }

        public Window FlashPlayerOwner
        {
            get => _flashPlayerOwner;
            set => _flashPlayerOwner = value;
        }

        /// <summary>
        /// 是否需要前缀，为true时在事件id前面加上前缀Dm_或者Em_
        /// </summary>
        public bool IsNeedEventPrefix
        {
            get => _isNeedEventPrefix;
            set => _isNeedEventPrefix = value;
        }

        /// <summary>
        /// PostEvent行为，用于传入热点上报方法
        /// </summary>
        public Action<string> PostEventAction
        {
            get => _postEventAction;
            set => _postEventAction = value;
        }

        /// <summary>
        /// 在这里处理
        /// </summary>
        private void PlayButton_OnClick(object sender, EventArgs e)
        {
            ShowFlashPlayer();
        }

        /// <summary>
        /// 上报热点
        /// </summary>
        public void PostEvent(string eventId)
        {
            // Reporting is a no-op until a caller supplies PostEventAction.
            if (PostEventAction == null)
            {
                return;
            }

            // Example: with IsIwb true, "Flash_Play" becomes "Dm_Flash_Play"; with IsIwb false it
            // becomes "Em_Flash_Play"; with IsNeedEventPrefix false it is sent unchanged.
            if (IsNeedEventPrefix)
            {
                if (IsIwb)
                {
                    eventId = "Dm_" + eventId;
                }
                else
                {
                    eventId = "Em_" + eventId;
                }
            }
            PostEventAction(eventId);
        }

        /// <summary>
        /// 允许的行为
        /// </summary>
        public PermittedTransforms PermittedTransform => PermittedTransforms.Rotate
                                                       | PermittedTransforms.FullScale
                                                       | PermittedTransforms.Translate
                                                       | PermittedTransforms.RenderTransform
                                                       | PermittedTransforms.CanBeRestored;
    }

    /// <summary>
    /// Flash创建事件
    /// </summary>
    public class FlashWindowCreatedEventHandlerArgs : RoutedEventArgs
    {
        /// <summary>
        /// Carries the newly built window so Created handlers can adjust it before Show.
        /// </summary>
        private FlashPlayerWindow _flashPlayerWindow;

        /// <summary>
        /// 构造函数
        /// </summary>
        public FlashWindowCreatedEventHandlerArgs(RoutedEvent routedEvent, Flash flash, FlashPlayerWindow window) : base(routedEvent, flash)
        {
            this.FlashPlayerWindow = window;
        }

        /// <summary>
        /// Flash播放器
        /// </summary>
        public FlashPlayerWindow FlashPlayerWindow
        {
            get => _flashPlayerWindow;
            set => _flashPlayerWindow = value;
        }
    }

    /// <summary>
    /// Flash创建事件
    /// </summary>
    public class FlashWindowCreatingEventHandlerArgs : RoutedEventArgs
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public FlashWindowCreatingEventHandlerArgs(RoutedEvent routedEvent, Flash flash) : base(routedEvent, flash)
        {
           
        }
    }

    /// <summary>
    /// Flash Dead Settings
    /// </summary>
    public class FlashDeadSettings : BoardSettings
    {
        /// <summary>
        /// Invoked once for each new player window, so each window receives its own UIElement
        /// instance; a WPF element can have only one parent.
        /// </summary>
        private Func<UIElement> _deadTipCreator;

        /// <summary>
        /// Dead Tip Creator
        /// </summary>
        public Func<UIElement> DeadTipCreator
        {
            get => _deadTipCreator;
            set => _deadTipCreator = value;
        }
    }

    /// <summary>
    /// Flash Event ID 常量
    /// </summary>
    public class FlashEventID
    {
        /// <summary>
        /// 点击Flash里的播放按钮
        /// </summary>
        public const string FlashPlay = "Flash_Play";

        /// <summary>
        /// 在弹出的播放器中开始播放
        /// </summary>
        public const string FlashWindowPlay = "FlashWindow_Play";

        /// <summary>
        /// 在弹出的播放器中点击暂停按钮
        /// </summary>
        public const string FlashWindowPause = "FlashWindow_Pause";

        /// <summary>
        /// 在弹出的播放器中点击最大化按钮
        /// </summary>
        public const string FlashWindowMax = "FlashWindow_Max";

        /// <summary>
        /// 在弹出的播放器中点击恢复正常按钮
        /// </summary>
        public const string FlashWindowNormal = "FlashWindow_Normal";

        /// <summary>
        /// 在弹出的播放器中拖动进度条
        /// </summary>
        public const string FlashWindowDragProgressBar = "FlashWindow_DragProgressBar";

        /// <summary>
        /// 在弹出的播放器中点击进度条
        /// </summary>
        public const string FlashWindowClickProgressBar = "FlashWindow_ClickProgressBar";
    }
}
