using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Navigation;
using Sytazo.DordaVan.Converters;
using Sytazo.GurnetUI.Utility;
using Sytazo.Windows.Notifications;

namespace Sytazo.DordaVan.Controls
{
    /// <summary>
    /// 关于对话框
    /// </summary>
    public partial class EasiAboutDialog : ContentDialog
    {
        /// <summary>
        /// 构造
        /// </summary>
        public EasiAboutDialog(
            Binding newImageVisibility, 
            Binding updateVisibility,
            Binding downloadVisibility,
            Binding forceVisibility,
            Binding easiNoteDownloadVisibility)
        {
            // Must run first: the named elements used below stay null until the XAML is loaded.
            InitializeComponent();

            // Starts in the PC layout; a derived dialog can switch to another state after this
            // constructor returns.
            VisualStateManager.GoToElementState(this, "PcScene", false);
            
            // 由上层按需控制的一些可见项
            NewImage.SetBinding(VisibilityProperty, newImageVisibility);
            // The same forceVisibility binding drives both the low-version tip and the
            // force-update container, so they appear and disappear together.
            UpdateButton.SetBinding(VisibilityProperty, updateVisibility);
            TooLowTipsTextBlock.SetBinding(VisibilityProperty, forceVisibility);
            ForceUpdateContainer.SetBinding(VisibilityProperty, forceVisibility);
            SkipEasiNoteDownloadButton.SetBinding(VisibilityProperty, easiNoteDownloadVisibility);
            
            // Only Source and Path are copied from forceVisibility, not its converter. The raw
            // value goes through CollapsedWhenTrue, so the close button should not stay on screen
            // while the force-update parts are shown.
            CloseButton.SetBinding(VisibilityProperty, new Binding
            {
                Source = forceVisibility.Source,
                Path = forceVisibility.Path,
                Converter = BooleanToVisibility.CollapsedWhenTrue
            });
            
            // With a binding passed, the download area follows the host. The no-argument call on
            // Loaded only adds the empty-link rule.
            UpdateDownloadVisibility(downloadVisibility);
        
        }
        
        /// <summary>
        /// 提示
        /// </summary>
        public string NewVersion
        {
            // A dependency property, so XAML can bind to it; nothing in this class reads it.
            get => (string)GetValue(NewVersionProperty);
            set => SetValue(NewVersionProperty, value);
        }

        /// <summary>
        /// 新版本提示内容
        /// </summary>
        public static readonly DependencyProperty NewVersionProperty =
            DependencyProperty.Register(nameof(NewVersion), typeof(string), typeof(EasiAboutDialog),
                new PropertyMetadata(null));

        /// <summary>
        /// 检查提示信息
        /// </summary>
        public string CheckMessage
        {
            get => (string)GetValue(CheckMessageProperty);
            set => SetValue(CheckMessageProperty, value);
        }

        /// <summary>
        /// 检查提示信息
        /// </summary>
        public static readonly DependencyProperty CheckMessageProperty =
            DependencyProperty.Register(nameof(CheckMessage), typeof(string), typeof(EasiAboutDialog),
                new PropertyMetadata(null));


        /// <summary>
        /// 是否可继续操作
        /// </summary>
        public bool IsContinueEnabled
        {
            get => (bool)GetValue(IsContinueEnabledProperty);
            set => SetValue(IsContinueEnabledProperty, value);
        }

        /// <summary>
        /// 是否可继续操作
        /// </summary>
        public static readonly DependencyProperty IsContinueEnabledProperty =
            DependencyProperty.Register(nameof(IsContinueEnabled), typeof(bool), typeof(EasiAboutDialog),
                new PropertyMetadata(false));

        /// <summary>
        /// 产品名称
        /// </summary>
        public string AppName { get; set; } = "";

        /// <summary>
        /// 产品图标
        /// </summary>
        public System.Windows.Media.ImageSource? AppImageSource { get; set; }

        /// <summary>
        /// 当前版本号
        /// </summary>
        public string CurrentVersion { get; set; } = "";

        /// <summary>
        /// 版权信息
        /// </summary>
        public string CopyrightSlim { get; set; } = "";

        /// <summary>
        /// 状态
        /// </summary>
        public string VersionState { get => AppVersionStateRun.Text; set => AppVersionStateRun.Text = value; }

        /// <summary>
        /// 机器标识
        /// </summary>
        public string DeviceLabel { get => IwbIndicatorTextBlock.Text; set => IwbIndicatorTextBlock.Text = value; }

        /// <summary>
        /// Registered with a default of true.
        /// </summary>
        public bool IsShowCopyRightText
        {
            get => (bool) GetValue(IsShowCopyRightTextProperty);
            set => SetValue(IsShowCopyRightTextProperty, value);
        }

        public List<Inline>? CopyRightInlines { get; set; }

        /// <summary>
        /// Used only on Loaded. When null, the header rectangle keeps its XAML fill.
        /// </summary>
        public ImageSource? HeaderBackground { get; set; }

        /// <summary>
        /// 法律声明URL
        /// </summary>
        public string LegalNoticeUrl { get; set; } = "http://www.vendor.example/";

        /// <summary>
        /// 开源声明
        /// </summary>
        public string OpenSourceLicensesUrl { get; set; } = "http://www.vendor.example/";

        /// <summary>
        /// 隐私声明
        /// </summary>
        public string PrivacyNoticeUrl { get; set; } = "http://www.vendor.example/";

        /// <summary>
        /// 下载地址
        /// </summary>
        public string DownloadUrl { get; set; } = 
            "https://download.vendor.example"; 
        
        /// <summary>
        /// UpdateCalled is raised by both UpdateButton and UpdateButton2. None of the three events
        /// hides the dialog; that is left to subscribers.
        /// </summary>
        public event EventHandler? UpdateCalled;
        public event EventHandler? NotUseCalled;
        public event EventHandler? RecoverCalled;

        /// <summary>
        /// The plain CLR properties are read only here, so changes after Loaded are not shown until
        /// Loaded fires again. VersionState and DeviceLabel write to their elements directly and
        /// take effect at once.
        /// </summary>
        private void EasiAboutDialog_OnLoaded(object sender, RoutedEventArgs e)
        {
            AppImage.Source = AppImageSource;
            AppNameRun.Text = AppName;
            // The leading space separates the version from the name run, e.g. "2.1" becomes "
            // 2.1".
            AppVersionRun.Text = " " + CurrentVersion;
            CopyRightRun.Text = CopyrightSlim;
            
            // 设定链接
            if (Uri.TryCreate(LegalNoticeUrl, UriKind.RelativeOrAbsolute, out var legalNoticeUri))
            {
                LegalNoticeLink.NavigateUri = legalNoticeUri;
            }

            if (Uri.TryCreate(OpenSourceLicensesUrl, UriKind.RelativeOrAbsolute, out var openSourceLicenses))
            {
                OpenSourceLicensesLink.NavigateUri = openSourceLicenses;
            }

            if (Uri.TryCreate(PrivacyNoticeUrl, UriKind.RelativeOrAbsolute, out var privacyNotice))
            {
                OpenPrivacyNoticeUrlLink.NavigateUri = privacyNotice;
            }

            if (Uri.TryCreate(DownloadUrl, UriKind.RelativeOrAbsolute, out var downloadUri))
            {
                DownloadLink.NavigateUri = downloadUri;
            }
            
            DownloadLinkRun.Text = DownloadUrl.Replace("http://", "");

            // If DownloadUrl is "", the run text is empty and the download area is set to
            // collapsed. A direct assignment like this replaces any binding set in the
            // constructor.
            UpdateDownloadVisibility();

            if (HeaderBackground is not null)
            {
                // Stretch.None with top alignment draws the image at its own size, anchored to the
                // top of the header.
                HeaderBackgroundArea.Fill = new ImageBrush(HeaderBackground)
                {
                    Stretch = Stretch.None,
                    AlignmentY = System.Windows.Media.AlignmentY.Top
                };
            }

            if (CopyRightInlines?.Count > 0)
            {
                CopyRightText.Inlines.Clear();
                CopyRightText.Inlines.AddRange(CopyRightInlines);
            }
        }
        
        /// <summary>
        /// Shows or collapses the recover link line. It is the only public way to change that
        /// visibility.
        /// </summary>
        public void SetIsRecoverVisible(bool isVisible)
        {
            RecoverTextBlock.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The binding takes priority. The empty-text check applies only when no binding is given.
        /// </summary>
        private void UpdateDownloadVisibility(Binding? downloadVisibility = null)
        {
            if (downloadVisibility is not null)
            {
                DownloadContainer.SetBinding(VisibilityProperty, downloadVisibility);
            }
            else if (string.IsNullOrEmpty(DownloadLinkRun.Text))
            {
                DownloadContainer.Visibility = Visibility.Collapsed;
            }
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        /// <summary>
        /// Shared by the legal, open-source and download links. It opens the absolute form of the
        /// URI in the default shell handler. Setting Handled stops the hyperlink from trying its
        /// own navigation.
        /// </summary>
        private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri)
            {
                UseShellExecute = true
            });
            e.Handled = true;
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        /// <summary>
        /// Raised by both update buttons; the dialog stays open.
        /// </summary>
        private void UpdateButton_OnClick(object sender, RoutedEventArgs e)
        {
            UpdateCalled?.Invoke(this, EventArgs.Empty);
        }

        private void NotUseButton_OnClick(object sender, RoutedEventArgs e)
        {
            NotUseCalled?.Invoke(this, EventArgs.Empty);
        }

        private void RecoverHyperLink_OnClick(object sender, RoutedEventArgs e)
        {
            RecoverCalled?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Needs an absolute URL. If parsing fails, nothing is launched, but the dialog still
        /// hides.
        /// </summary>
        private void SkipEasiNoteDownloadButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (Uri.TryCreate(DownloadUrl, UriKind.Absolute, out var downloadUri))
            {
                Process.Start(new ProcessStartInfo(downloadUri.AbsoluteUri)
                {
                    UseShellExecute = true
                });
            }
            
            Hide();
        }

        private void OpenPrivacyNoticeUrlLink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri)
            {
                UseShellExecute = true
            });
            e.Handled = true;
        }

        /// <summary>
        /// Declared after its wrapper property; static field order does not matter for registration
        /// here.
        /// </summary>
        public static readonly DependencyProperty IsShowCopyRightTextProperty = DependencyProperty.Register(
            nameof(IsShowCopyRightText), typeof(bool), typeof(EasiAboutDialog), new PropertyMetadata(true));
    }
}
