#pragma warning disable 1591

namespace Sytazo.DordaVan.Controls {
    
    
    /// <summary>
    /// EasiAboutDialog
    /// </summary>
    public partial class EasiAboutDialog : Sytazo.Windows.Notifications.ContentDialog, System.Windows.Markup.IComponentConnector {
        
        
        #line 11 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal Sytazo.DordaVan.Controls.EasiAboutDialog TheEasiAboutDialog;
        
        #line default
        #line hidden
        
        
        #line 29 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal System.Windows.VisualStateGroup WindowSceneGroup;
        
        #line default
        #line hidden
        
        
        #line 32 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal System.Windows.VisualState PcScene;
        
        #line default
        #line hidden
        
        
        #line 35 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal System.Windows.VisualState IwbScene;
        
        #line default
        #line hidden
        
        
        #line 44 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal System.Windows.Controls.Grid RootGrid;
        
        #line default
        #line hidden
        
        
        #line 55 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal System.Windows.Controls.TextBlock IwbIndicatorTextBlock;
        
        #line default
        #line hidden
        
        
        #line 58 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal System.Windows.Shapes.Rectangle HeaderBackgroundArea;
        
        #line default
        #line hidden
        
        
        #line 63 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal System.Windows.Controls.StackPanel HeaderPanel;
        
        #line default
        #line hidden
        
        
        #line 65 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal System.Windows.Controls.Grid HeadGrid;
        
        #line default
        #line hidden
        
        
        #line 66 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal System.Windows.Controls.TextBlock TitleText;
        
        #line default
        #line hidden
        
        
        #line 67 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal Sytazo.GurnetUI.Controls.IconButton CloseButton;
        
        #line default
        #line hidden
        
        
        #line 77 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal System.Windows.Controls.Image AppImage;
        
        #line default
        #line hidden
        
        
        #line 83 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal System.Windows.Controls.TextBlock AppVersionTextBlock;
        
        #line default
        #line hidden
        
        
        #line 84 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal System.Windows.Documents.Run AppNameRun;
        
        #line default
        #line hidden
        
        
        #line 87 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal System.Windows.Documents.Run AppVersionRun;
        
        #line default
        #line hidden
        
        
        #line 88 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal System.Windows.Documents.Run AppVersionStateRun;
        
        #line default
        #line hidden
        
        
        #line 96 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal System.Windows.Controls.TextBlock CopyRightText;
        
        #line default
        #line hidden
        
        
        #line 97 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal System.Windows.Documents.Run CopyRightRun;
        
        #line default
        #line hidden
        
        
        #line 102 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal System.Windows.Documents.Hyperlink OpenPrivacyNoticeUrlLink;
        
        #line default
        #line hidden
        
        
        #line 109 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal System.Windows.Documents.Hyperlink LegalNoticeLink;
        
        #line default
        #line hidden
        
        
        #line 116 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal System.Windows.Documents.Hyperlink OpenSourceLicensesLink;
        
        #line default
        #line hidden
        
        
        #line 124 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal System.Windows.Controls.Grid StateGrid;
        
        #line default
        #line hidden
        
        
        #line 125 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal System.Windows.Controls.Image NewImage;
        
        #line default
        #line hidden
        
        
        #line 129 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal System.Windows.Controls.TextBlock MessageTextBlock;
        
        #line default
        #line hidden
        
        
        #line 136 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal System.Windows.Controls.TextBlock RecoverTextBlock;
        
        #line default
        #line hidden
        
        
        #line 144 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal System.Windows.Controls.Viewbox DownloadContainer;
        
        #line default
        #line hidden
        
        
        #line 146 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal System.Windows.Controls.TextBlock DownloadTextBlock;
        
        #line default
        #line hidden
        
        
        #line 151 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal System.Windows.Documents.Hyperlink DownloadLink;
        
        #line default
        #line hidden
        
        
        #line 154 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal System.Windows.Documents.Run DownloadLinkRun;
        
        #line default
        #line hidden
        
        
        #line 163 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal System.Windows.Controls.TextBlock TooLowTipsTextBlock;
        
        #line default
        #line hidden
        
        
        #line 170 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal Sytazo.GurnetUI.Controls.Button OkButton;
        
        #line default
        #line hidden
        
        
        #line 182 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal Sytazo.GurnetUI.Controls.Button UpdateButton;
        
        #line default
        #line hidden
        
        
        #line 189 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal Sytazo.GurnetUI.Controls.Button SkipEasiNoteDownloadButton;
        
        #line default
        #line hidden
        
        
        #line 217 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal System.Windows.Controls.Grid ForceUpdateContainer;
        
        #line default
        #line hidden
        
        
        #line 225 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal Sytazo.GurnetUI.Controls.Button UpdateButton2;
        
        #line default
        #line hidden
        
        
        #line 232 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
        internal Sytazo.GurnetUI.Controls.Button NotUseButton;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.2.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Sytazo.DordaVan;component/controls/dialog_/easiaboutdialog.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.2.0")]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.2.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.TheEasiAboutDialog = ((Sytazo.DordaVan.Controls.EasiAboutDialog)(target));
            
            #line 16 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
            this.TheEasiAboutDialog.Loaded += new System.Windows.RoutedEventHandler(this.EasiAboutDialog_OnLoaded);
            
            #line default
            #line hidden
            return;
            case 2:
            this.WindowSceneGroup = ((System.Windows.VisualStateGroup)(target));
            return;
            case 3:
            this.PcScene = ((System.Windows.VisualState)(target));
            return;
            case 4:
            this.IwbScene = ((System.Windows.VisualState)(target));
            return;
            case 5:
            this.RootGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 6:
            this.IwbIndicatorTextBlock = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 7:
            this.HeaderBackgroundArea = ((System.Windows.Shapes.Rectangle)(target));
            return;
            case 8:
            this.HeaderPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 9:
            this.HeadGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 10:
            this.TitleText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 11:
            this.CloseButton = ((Sytazo.GurnetUI.Controls.IconButton)(target));
            
            #line 72 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
            this.CloseButton.Click += new System.Windows.RoutedEventHandler(this.CloseButton_OnClick);
            
            #line default
            #line hidden
            return;
            case 12:
            this.AppImage = ((System.Windows.Controls.Image)(target));
            return;
            case 13:
            this.AppVersionTextBlock = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 14:
            this.AppNameRun = ((System.Windows.Documents.Run)(target));
            return;
            case 15:
            this.AppVersionRun = ((System.Windows.Documents.Run)(target));
            return;
            case 16:
            this.AppVersionStateRun = ((System.Windows.Documents.Run)(target));
            return;
            case 17:
            this.CopyRightText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 18:
            this.CopyRightRun = ((System.Windows.Documents.Run)(target));
            return;
            case 19:
            this.OpenPrivacyNoticeUrlLink = ((System.Windows.Documents.Hyperlink)(target));
            
            #line 105 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
            this.OpenPrivacyNoticeUrlLink.RequestNavigate += new System.Windows.Navigation.RequestNavigateEventHandler(this.OpenPrivacyNoticeUrlLink_RequestNavigate);
            
            #line default
            #line hidden
            return;
            case 20:
            this.LegalNoticeLink = ((System.Windows.Documents.Hyperlink)(target));
            
            #line 111 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
            this.LegalNoticeLink.RequestNavigate += new System.Windows.Navigation.RequestNavigateEventHandler(this.Hyperlink_OnRequestNavigate);
            
            #line default
            #line hidden
            return;
            case 21:
            this.OpenSourceLicensesLink = ((System.Windows.Documents.Hyperlink)(target));
            
            #line 118 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
            this.OpenSourceLicensesLink.RequestNavigate += new System.Windows.Navigation.RequestNavigateEventHandler(this.Hyperlink_OnRequestNavigate);
            
            #line default
            #line hidden
            return;
            case 22:
            this.StateGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 23:
            this.NewImage = ((System.Windows.Controls.Image)(target));
            return;
            case 24:
            this.MessageTextBlock = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 25:
            this.RecoverTextBlock = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 26:
            
            #line 138 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
            ((System.Windows.Documents.Hyperlink)(target)).Click += new System.Windows.RoutedEventHandler(this.RecoverHyperLink_OnClick);
            
            #line default
            #line hidden
            return;
            case 27:
            this.DownloadContainer = ((System.Windows.Controls.Viewbox)(target));
            return;
            case 28:
            this.DownloadTextBlock = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 29:
            this.DownloadLink = ((System.Windows.Documents.Hyperlink)(target));
            
            #line 151 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
            this.DownloadLink.RequestNavigate += new System.Windows.Navigation.RequestNavigateEventHandler(this.Hyperlink_OnRequestNavigate);
            
            #line default
            #line hidden
            return;
            case 30:
            this.DownloadLinkRun = ((System.Windows.Documents.Run)(target));
            return;
            case 31:
            this.TooLowTipsTextBlock = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 32:
            this.OkButton = ((Sytazo.GurnetUI.Controls.Button)(target));
            
            #line 179 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
            this.OkButton.Click += new System.Windows.RoutedEventHandler(this.OkButton_OnClick);
            
            #line default
            #line hidden
            return;
            case 33:
            this.UpdateButton = ((Sytazo.GurnetUI.Controls.Button)(target));
            
            #line 191 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
            this.UpdateButton.Click += new System.Windows.RoutedEventHandler(this.UpdateButton_OnClick);
            
            #line default
            #line hidden
            return;
            case 34:
            this.SkipEasiNoteDownloadButton = ((Sytazo.GurnetUI.Controls.Button)(target));
            
            #line 208 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
            this.SkipEasiNoteDownloadButton.Click += new System.Windows.RoutedEventHandler(this.SkipEasiNoteDownloadButton_OnClick);
            
            #line default
            #line hidden
            return;
            case 35:
            this.ForceUpdateContainer = ((System.Windows.Controls.Grid)(target));
            return;
            case 36:
            this.UpdateButton2 = ((Sytazo.GurnetUI.Controls.Button)(target));
            
            #line 228 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
            this.UpdateButton2.Click += new System.Windows.RoutedEventHandler(this.UpdateButton_OnClick);
            
            #line default
            #line hidden
            return;
            case 37:
            this.NotUseButton = ((Sytazo.GurnetUI.Controls.Button)(target));
            
            #line 232 "..\..\..\..\Controls\Dialog_\EasiAboutDialog.xaml"
            this.NotUseButton.Click += new System.Windows.RoutedEventHandler(this.NotUseButton_OnClick);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
