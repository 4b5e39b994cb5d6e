/*
 * Code-behind for the presentation operation window. It wires the bottom toolbar's mode buttons
 * and reacts to static DocumentManager events: it shows or hides the toolbar with storyboards and
 * keeps the thumbnail list on the current slide. It also turns thumbnail drops into page jumps
 * through the OperatingViewModel in DataContext, and applies colors from the color selector to the
 * ink canvas. Button selection is kept in a string Tag: "1" marks the selected button, "0" an
 * unselected one, and a click on a "-1" button leaves the selection alone. The constructor fills
 * the button lists before InitBtnState runs, because both of them depend on those lists.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Sytazo.Office.OfficeShow.ViewModel;
using Sytazo.Windows.Controls;
using Sytazo.Windows.Internal;
using System.Windows.Media;

namespace Sytazo.Office.OfficeShow.Views
{
    /// <summary>
    /// OperateView.xaml 的交互逻辑
    /// </summary>
    public partial class OperateView : Window
    {
        private readonly List<string> _stateBtnNameList = new List<string>();
        /// <summary>
        /// Every child of BtnStackpanel, filled by GetImgBtn; each one gets the shared click
        /// handler.
        /// </summary>
        private readonly List<ImageButton> _allImgBtnList;
        /// <summary>
        /// The select, pen and eraser mode buttons; only these are reset to "0" when a button is
        /// selected.
        /// </summary>
        private readonly List<ImageButton> _stateImgBtnList;
        private string _currentMode;
        /// <summary>
        /// 构造函数
        /// </summary>
        public OperateView()
        {
            // InitializeComponent must run first so the named XAML elements used below exist.
            InitializeComponent();
            _allImgBtnList=new List<ImageButton>();
            _stateImgBtnList=new List<ImageButton>();
            GetImgBtn(BtnStackpanel);
            InitBtnState();
            // Three of these handlers touch window elements directly, so they expect to be raised
            // on the UI thread; only the page index handler marshals itself through the
            // Dispatcher.
            DocumentManager.OnHiddenBottomToolBar += DocumentManagerOnOnHiddenBottomToolBar;
            DocumentManager.OnPptCurrentIndexChanged += DocumentManagerOnOnPptCurrentIndexChanged;
            DocumentManager.OnPptBackingOutline += DocumentManagerOnOnPptBackingOutline;
            DocumentManager.OnShowBottomToolBar += DocumentManagerOnOnShowBottomToolBar;
        }

        private void DocumentManagerOnOnShowBottomToolBar()
        {
            // FindResource throws when the key is missing, and Children[0] throws on an empty
            // storyboard; the catch logs either instead of letting it escape the event.
            try
            {
                var visbileStoryboard = this.FindResource("ToolbarVisibleStoryboard") as Storyboard;
                if (visbileStoryboard != null)
                {
                    var doubleAnimation = visbileStoryboard.Children[0] as DoubleAnimationUsingKeyFrames;
                    if (doubleAnimation != null)
                    {
                        var keyFram = doubleAnimation.KeyFrames[0] as EasingDoubleKeyFrame;
                        if (keyFram != null)
                        {
                            // The first key frame of the first animation is set to 100 before
                            // Begin; if the storyboard is laid out differently, the as-casts yield
                            // null and it runs unchanged.
                            keyFram.Value = 100;
                        }
                    }
                    visbileStoryboard.Begin();
                    BottomToolbarGrid.Visibility = Visibility.Visible;
                    // Showing the toolbar also hides the thumbnail strip; the outline handler
                    // below leaves the thumbnails as they are.
                    ThumbnailControl.Visibility= Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                IO.Log.Error(ex);
            }
        }

        private void DocumentManagerOnOnPptBackingOutline()
        {
            // Same steps as the show handler but without try/catch and without hiding thumbnails,
            // so a missing resource throws out of this handler.
            var visbileStoryboard = this.FindResource("ToolbarVisibleStoryboard") as Storyboard;
            if (visbileStoryboard != null)
            {
                var doubleAnimation = visbileStoryboard.Children[0] as DoubleAnimationUsingKeyFrames;
                if (doubleAnimation != null)
                {
                    var keyFram = doubleAnimation.KeyFrames[0] as EasingDoubleKeyFrame;
                    if (keyFram != null)
                    {
                        keyFram.Value = 100;
                    }
                }
                visbileStoryboard.Begin();
                BottomToolbarGrid.Visibility = Visibility.Visible;
            }
        }

        private void DocumentManagerOnOnPptCurrentIndexChanged(int oldValue, int newValue)
        {
            // 滚动缩略图滚动条
            Application.Current.Dispatcher.Invoke(delegate
            {
                // newValue is treated as 1-based: newValue 3 selects the third thumbnail at index
                // 2. A newValue of 0 gives -1, which clears the selection, so SelectedItem is null
                // and no scroll happens.
                ThumbnailControl.ThumbnaiListBox.SelectedIndex = newValue-1;
                if (ThumbnailControl.ThumbnaiListBox.SelectedItem != null)
                {
                    ThumbnailControl.ThumbnaiListBox.ScrollIntoView(ThumbnailControl.ThumbnaiListBox.SelectedItem);
                }
            });
        }

        private void DocumentManagerOnOnHiddenBottomToolBar()
        {
            // Only acts while the toolbar is shown, so repeated hide events do nothing.
            if (BottomToolbarGrid.Visibility == Visibility.Visible)
            {
                // The pen-settings popup is closed together with the toolbar.
                PopupNorPenSet.IsOpen = false;
                // TryFindResource returns null for a missing key, so a missing storyboard just
                // skips the whole hide step.
                var visbileStoryboard = this.TryFindResource("ToolbarHiddenStoryboard") as Storyboard;
                if (visbileStoryboard != null)
                {
                    var doubleAnimation = visbileStoryboard.Children[0] as DoubleAnimationUsingKeyFrames;
                    if (doubleAnimation != null)
                    {
                        // Unlike the show path, the second key frame is set here, so the
                        // storyboard needs at least two frames or the indexer throws.
                        var keyFram = doubleAnimation.KeyFrames[1] as EasingDoubleKeyFrame;
                        if (keyFram != null)
                        {
                            keyFram.Value = 100;
                        }
                    }
                    visbileStoryboard.Begin();
                    BottomToolbarGrid.Visibility = Visibility.Hidden;
                }
            }
        }

        private void GetImgBtn(Panel panelcontrol)
        {
            foreach (var element in panelcontrol.Children)
            {
                // The cast requires every child of the panel to be an ImageButton; any other
                // element throws InvalidCastException.
                _allImgBtnList.Add((ImageButton)element);
            }
            _stateBtnNameList.Add("SelectMediaBtn");//选择模式标签
            _stateBtnNameList.Add("NorPenBtn");//书写模式标签
            _stateBtnNameList.Add("EraserBtn");//擦除模式
            _stateImgBtnList.Add(SelectModeBtn);
            _stateImgBtnList.Add(NorPenBtn);
            _stateImgBtnList.Add(EraserBtn);
        }

        /// <summary>
        /// 初始化按钮状态
        /// </summary>
        public void InitBtnState()
        {
            SetImgBtnInitStyle();
            // Select mode starts as the selected mode once every mode button has been reset to
            // "0".
            SelectModeBtn.Tag = "1";
            SetImgBtnTemplate();
        }

        private void SetImgBtnInitStyle()
        {
            if (_stateImgBtnList != null && _stateImgBtnList.Count > 0)
                foreach (var imageBtn in _stateImgBtnList)
                    imageBtn.Tag = "0";
        }

        /// <summary>
        /// 设置所有图片按钮的模板
        /// </summary>
        private void SetImgBtnTemplate()
        {
            foreach (var item in _allImgBtnList)
            {
                // Removing before adding keeps one subscription per button when InitBtnState is
                // called again, since delegates for the same method and instance compare equal.
                // The final true makes the handler run even for clicks already marked handled.
                item.RemoveHandler(ButtonBase.ClickEvent, new RoutedEventHandler(SelectImgBtn_Click));
                item.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(SelectImgBtn_Click), true);
            }
        }


        /// <summary>
        /// 选中图片按钮时的动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectImgBtn_Click(object sender, RoutedEventArgs e)
        {
            Mouse.Capture(((ImageButton) sender));
            var item = (ImageButton)sender;
            // A "-1" button keeps the current selection. Otherwise the three mode buttons are
            // reset and the clicked one is marked "1"; clicking EraserBtn, for example, leaves
            // SelectModeBtn and NorPenBtn at "0".
            if (item != null && (string)item.Tag != "-1")
            {
                SetImgBtnInitStyle();
                item.Tag = "1";
            }
            Mouse.Capture(null);
        }

        private void InkScrollViewer_OnDrop(object sender, DragEventArgs e)
        {
            // The handler is attached before Dispose so it is in place if disposal raises
            // OnDisposed; the dropped data is read inside it.
            var disposableExension = DragDropExtension.GetThumbnail(e.Data);
            if (disposableExension != null)
            {
                disposableExension.OnDisposed += delegate(Rect rect)
                {
                    var droppedText = e.Data.GetData(DataFormats.Text);
                    if (droppedText != null)
                    {
                        HandleThumbnailDrop(droppedText);
                    }
                };
                disposableExension.Dispose();
            }

        }

        private void HandleThumbnailDrop(object droppedText)
        {
            int index;
            // The dropped text must parse as an integer page index: "12" asks for page 12.
            // Non-numeric text is ignored, as is a DataContext that is not an OperatingViewModel.
            if (int.TryParse((string) droppedText, out index))
            {
                var vm = this.DataContext as OperatingViewModel;
                if (vm != null)
                {
                    vm.GotoPptPageByIndex(index);
                }
            }
        }

        private void ThumbnailDropControl_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ThumbnailDropControl.Visibility = Visibility.Hidden;
        }

        private void PopupNorPenSet_OnOpened(object sender, EventArgs e)
        {
            // Offsets the popup by half the pen button's width and minus half the color panel's
            // height; a 40-wide button and a 200-high panel give (20, -100).
            PopupNorPenSet.PlacementRectangle=new Rect(NorPenBtn.ActualWidth/2,-ColorSelectionControl.ActualHeight/2,0,0);
        }

        private void ColorSelectionControl_OnSelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            var inkCanvas = InkScrollViewer.Content as InkCanvas;
            if (inkCanvas != null)
            {
                // Only the default attributes change, so new strokes take the color and existing
                // strokes keep theirs; nothing happens if the scroll viewer does not hold an
                // InkCanvas.
                inkCanvas.DefaultDrawingAttributes.Color = e.NewValue;
            }
        }
    }
}
