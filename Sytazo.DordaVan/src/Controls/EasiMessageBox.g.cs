#pragma warning disable 1591

namespace Sytazo.DordaVan.Controls {
    
    
    /// <summary>
    /// EasiMessageBox
    /// </summary>
    public partial class EasiMessageBox : Sytazo.Windows.Notifications.ContentDialog, System.Windows.Markup.IComponentConnector {
        
        
        #line 20 "..\..\..\..\Controls\Dialog_\EasiMessageBox.xaml"
        internal Sytazo.DordaVan.Controls.EasiMessageBox MessageBox;
        
        #line default
        #line hidden
        
        
        #line 29 "..\..\..\..\Controls\Dialog_\EasiMessageBox.xaml"
        internal System.Windows.Controls.ContentPresenter ContentPresenter;
        
        #line default
        #line hidden
        
        
        #line 39 "..\..\..\..\Controls\Dialog_\EasiMessageBox.xaml"
        internal System.Windows.Controls.Button PositiveButton;
        
        #line default
        #line hidden
        
        
        #line 50 "..\..\..\..\Controls\Dialog_\EasiMessageBox.xaml"
        internal System.Windows.Controls.Button NegativeButton;
        
        #line default
        #line hidden
        
        
        #line 57 "..\..\..\..\Controls\Dialog_\EasiMessageBox.xaml"
        internal System.Windows.Controls.Button CancelButton;
        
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
            System.Uri resourceLocater = new System.Uri("/Sytazo.DordaVan;component/controls/dialog_/easimessagebox.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Controls\Dialog_\EasiMessageBox.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "7.0.2.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.MessageBox = ((Sytazo.DordaVan.Controls.EasiMessageBox)(target));
            
            #line 20 "..\..\..\..\Controls\Dialog_\EasiMessageBox.xaml"
            this.MessageBox.Closing += new TypedEventHandler<Sytazo.Windows.Notifications.ContentDialog, Sytazo.Windows.Notifications.ContentDialogClosingEventArgs>(this.OnClosing);
            
            #line default
            #line hidden
            return;
            case 2:
            this.ContentPresenter = ((System.Windows.Controls.ContentPresenter)(target));
            return;
            case 3:
            
            #line 32 "..\..\..\..\Controls\Dialog_\EasiMessageBox.xaml"
            ((System.Windows.Controls.Primitives.UniformGrid)(target)).AddHandler(System.Windows.Controls.Button.ClickEvent, new System.Windows.RoutedEventHandler(this.Button_Click));
            
            #line default
            #line hidden
            return;
            case 4:
            this.PositiveButton = ((System.Windows.Controls.Button)(target));
            return;
            case 5:
            this.NegativeButton = ((System.Windows.Controls.Button)(target));
            return;
            case 6:
            this.CancelButton = ((System.Windows.Controls.Button)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
