using System.Collections.ObjectModel;
using System.Windows;
using Microsoft.Practices.Prism.ViewModel;
using Sytazo.Windows.Controls;

namespace Sytazo.Office.OfficeShow.Mode
{
    /// <summary>
    /// The state of the operating toolbar that its buttons and the PowerPoint navigation bind to: the current
    /// mode, whether a show is running, which buttons are enabled, and the slide thumbnails.
    /// </summary>
    public class OperatingModel : NotificationObject
    {
        private string _currentMode = "MouseMode";
        private bool _isPptSliding;
        private bool _playPptBtnIsEnabled = true;
        private bool _annotationBtnIsEnabled;
        private bool _selectBtnIsEnabled;
        private Visibility _navigationBtnVisibility = Visibility.Collapsed;
        private double _navigationBtnOpacity;
        private Visibility _pptThumbnailVisibility = Visibility.Collapsed;
        private HorizontalAlignment _pptThumbnailHorizontalAlignment = HorizontalAlignment.Right;
        private ObservableCollection<ImageButton> _pptThumbnailList = new ObservableCollection<ImageButton>();
        private int _totalPageCount;

        public string CurrentMode
        {
            get { return _currentMode; }
            set
            {
                _currentMode = value;
                RaisePropertyChanged("CurrentMode");
            }
        }

        public bool IsPptSliding
        {
            get { return _isPptSliding; }
            set
            {
                _isPptSliding = value;
                RaisePropertyChanged("IsPptSliding");
            }
        }

        public bool PlayPptBtnIsEnabled
        {
            get { return _playPptBtnIsEnabled; }
            set
            {
                _playPptBtnIsEnabled = value;
                RaisePropertyChanged("PlayPptBtnIsEnabled");
            }
        }

        public bool AnnotationBtnIsEnabled
        {
            get { return _annotationBtnIsEnabled; }
            set
            {
                _annotationBtnIsEnabled = value;
                RaisePropertyChanged("AnnotationBtnIsEnabled");
            }
        }

        public bool SelectBtnIsEnabled
        {
            get { return _selectBtnIsEnabled; }
            set
            {
                _selectBtnIsEnabled = value;
                RaisePropertyChanged("SelectBtnIsEnabled");
            }
        }

        public Visibility NavigationBtnVisibility
        {
            get { return _navigationBtnVisibility; }
            set
            {
                _navigationBtnVisibility = value;
                RaisePropertyChanged("NavigationBtnVisibility");
            }
        }

        public double NavigationBtnOpacity
        {
            get { return _navigationBtnOpacity; }
            set
            {
                _navigationBtnOpacity = value;
                RaisePropertyChanged("NavigationBtnOpacity");
            }
        }

        public Visibility PptThumbnailVisibility
        {
            get { return _pptThumbnailVisibility; }
            set
            {
                _pptThumbnailVisibility = value;
                RaisePropertyChanged("PptThumbnailVisibility");
            }
        }

        public HorizontalAlignment PptThumbnailHorizontalAlignment
        {
            get { return _pptThumbnailHorizontalAlignment; }
            set
            {
                _pptThumbnailHorizontalAlignment = value;
                RaisePropertyChanged("PptThumbnailHorizontalAlignment");
            }
        }

        public ObservableCollection<ImageButton> PptThumbnailList
        {
            get { return _pptThumbnailList; }
            set
            {
                _pptThumbnailList = value;
                RaisePropertyChanged("PptThumbnailList");
            }
        }

        public int TotalPageCount
        {
            get { return _totalPageCount; }
            set
            {
                _totalPageCount = value;
                RaisePropertyChanged("TotalPageCount");
            }
        }
    }
}
