/*
 * A WPF user control that shows FileItem entries in one ListView and re-raises its clicks, touch
 * double taps, Enter presses, selection changes and header sort clicks as bubbling routed events
 * of its own. The list's view and item style are swapped by looking up resources named after
 * ViewState, with an "Iwb" prefix when IsIwb is set. Sorting state lives in the last clicked
 * header, its direction and a private sort collection that is copied into the list and reported
 * outward. Touch double taps, type-to-find and inline rename each keep a little state of their
 * own, cleared by dispatcher timers or a flag. The constructor finds the list's scroll viewer,
 * each ViewState change must find it again, and renaming calls FileProvider, which must be set
 * first.
 */
using Sytazo.Windows.Localization;
using Sytazo.Windows.Threading;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace Sytazo.DordaVan.Explorer
{
    /// <summary>
    /// FileExplorer.xaml 的交互逻辑
    /// </summary>
    public partial class FileExplorer : System.Windows.Controls.UserControl
    {
        #region dp

        public static readonly DependencyProperty IsMultiSelectEnableProperty = DependencyProperty.Register(
            nameof(IsMultiSelectEnable), typeof(bool), typeof(FileExplorer), new PropertyMetadata(true));

        public bool IsMultiSelectEnable
        {
            get => (bool)GetValue(IsMultiSelectEnableProperty);
            set => SetValue(IsMultiSelectEnableProperty, value);
        }


        /// <summary>
        /// Defaults to GridView. The change callback does not run for the default value, so without
        /// IsIwb the list keeps the view it was created with until ViewState actually changes.
        /// </summary>
        public static readonly DependencyProperty ViewStateProperty = DependencyProperty.Register(
            nameof(ViewState), typeof(ViewState), typeof(FileExplorer),
            new PropertyMetadata(ViewState.GridView, OnViewStateChangedCallback));

        public ViewState ViewState
        {
            get => (ViewState)GetValue(ViewStateProperty);
            set => SetValue(ViewStateProperty, value);
        }

        /// <summary>
        /// Selects the "Iwb"-prefixed view, item style and header templates. It has no change
        /// callback: UpdateView reads it on Loaded and on ViewState changes, so flipping it later
        /// does not restyle the list until ViewState changes.
        /// </summary>
        public static readonly DependencyProperty IsIwbProperty = DependencyProperty.Register(
            nameof(IsIwb), typeof(bool), typeof(FileExplorer),
            new PropertyMetadata(false));

        public bool IsIwb
        {
            get => (bool)GetValue(IsIwbProperty);
            set => SetValue(IsIwbProperty, value);
        }

        public static readonly DependencyProperty HintTextProperty = DependencyProperty.Register(
            nameof(HintText), typeof(string), typeof(FileExplorer), new PropertyMetadata(default(string)));

        public string HintText
        {
            get => (string)GetValue(HintTextProperty);
            set => SetValue(HintTextProperty, value);
        }

        /// <summary>
        /// Kept in a plain field rather than a dependency property, so it cannot be a binding
        /// target; the setter hands the same collection straight to the list.
        /// </summary>
        private ICollection<FileItem> _itemsSource;

        public ICollection<FileItem> ItemsSource
        {
            get => _itemsSource;
            set
            {
                // Assigning the same collection again is skipped, so the list is not rebound to an
                // unchanged source.
                if (Equals(_itemsSource, value))
                {
                    return;
                }

                _itemsSource = value;
                FilesListView.ItemsSource = _itemsSource;

                return;
            }
        }

        /// <summary>
        /// Built fresh on each read from the list's current selection; entries whose Type is
        /// anything other than FileType.File are left out, so the result can be empty while rows
        /// are selected.
        /// </summary>
        public ICollection<FileItem> SelectedItems => FilesListView.SelectedItems.OfType<FileItem>()
            .Where(d => d.Type == FileType.File).ToList();

        /// <summary>
        /// Null when no selected entry is a file.
        /// </summary>
        public FileItem SelectedItem => SelectedItems.FirstOrDefault();

        /// <summary>
        /// The sort chosen through the headers, kept apart from the list so RefreshView can reapply
        /// it and SortOrderChanged can report it.
        /// </summary>
        private readonly SortDescriptionCollection _sortDescriptionCollection = new SortDescriptionCollection();

        #endregion dp

        #region routed event

        /// <summary>
        /// These five events bubble, so an ancestor can handle them without a reference to this
        /// control; each is raised by one of the private Raise helpers below with this control as
        /// source.
        /// </summary>
        public static readonly RoutedEvent ClickedEvent =
            EventManager.RegisterRoutedEvent(nameof(Clicked), RoutingStrategy.Bubble,
                typeof(EventHandler<FileItemSelectedEventArgs>), typeof(FileExplorer));

        public event EventHandler<FileItemSelectedEventArgs> Clicked
        {
            add => AddHandler(ClickedEvent, value);
            remove => RemoveHandler(ClickedEvent, value);
        }

        public static readonly RoutedEvent DoubleClickedEvent =
            EventManager.RegisterRoutedEvent(nameof(DoubleClicked), RoutingStrategy.Bubble,
                typeof(EventHandler<FileItemSelectedEventArgs>), typeof(FileExplorer));

        public event EventHandler<FileItemSelectedEventArgs> DoubleClicked
        {
            add => AddHandler(DoubleClickedEvent, value);
            remove => RemoveHandler(DoubleClickedEvent, value);
        }

        public static readonly RoutedEvent SelectionChangedEvent =
            EventManager.RegisterRoutedEvent(nameof(SelectionChanged), RoutingStrategy.Bubble,
                typeof(EventHandler<FileItemSelectionChangedEventArgs>), typeof(FileExplorer));

        public event EventHandler<FileItemSelectionChangedEventArgs> SelectionChanged
        {
            add => AddHandler(SelectionChangedEvent, value);
            remove => RemoveHandler(SelectionChangedEvent, value);
        }

        public static readonly RoutedEvent EnterKeyDownEvent =
            EventManager.RegisterRoutedEvent(nameof(EnterKeyDown), RoutingStrategy.Bubble,
                typeof(EventHandler<FileItemSelectedEventArgs>), typeof(FileExplorer));

        public event EventHandler<FileItemSelectedEventArgs> EnterKeyDown
        {
            add => AddHandler(EnterKeyDownEvent, value);
            remove => RemoveHandler(EnterKeyDownEvent, value);
        }

        public static readonly RoutedEvent SortOrderChangedEvent =
            EventManager.RegisterRoutedEvent(nameof(SortOrderChanged), RoutingStrategy.Bubble,
                typeof(EventHandler<SortOrderChangedEventArgs>), typeof(FileExplorer));

        public event EventHandler<SortOrderChangedEventArgs> SortOrderChanged
        {
            add => AddHandler(SortOrderChangedEvent, value);
            remove => RemoveHandler(SortOrderChangedEvent, value);
        }

        private void RaiseClicked(FileItem item)
        {
            FileItemSelectedEventArgs arg = new FileItemSelectedEventArgs(ClickedEvent, this)
            {
                FileItem = item
            };
            RaiseEvent(arg);
        }

        private void RaiseDoubleClicked(FileItem item)
        {
            FileItemSelectedEventArgs arg = new FileItemSelectedEventArgs(DoubleClickedEvent, this)
            {
                FileItem = item
            };
            RaiseEvent(arg);
        }

        private void RaiseEnterKeyDown(FileItem item)
        {
            FileItemSelectedEventArgs arg = new FileItemSelectedEventArgs(EnterKeyDownEvent, this)
            {
                FileItem = item
            };
            RaiseEvent(arg);
        }

        /// <summary>
        /// items comes from SelectedItems, so it holds files only and may be empty.
        /// </summary>
        private void RaiseSelectionChanged(FileItem[] items)
        {
            FileItemSelectionChangedEventArgs arg = new FileItemSelectionChangedEventArgs(SelectionChangedEvent, this)
            {
                FileItems = items
            };
            RaiseEvent(arg);
        }

        /// <summary>
        /// The args get a new list built from the sort collection, so later header clicks do not
        /// change what a handler already received.
        /// </summary>
        private void RaiseSortOrderChangedChanged()
        {
            SortOrderChangedEventArgs arg = new SortOrderChangedEventArgs(SortOrderChangedEvent, this)
            {
                SortDescriptions = _sortDescriptionCollection.ToList()
            };
            RaiseEvent(arg);
        }

        #endregion routed event

        #region 操作接口

        /// <summary>
        /// Read only by FileItemRename, which calls it without a null check, so it must be set
        /// before any item enters the renaming state.
        /// </summary>
        public IFileProvider FileProvider { get; set; }

        #endregion 操作接口

        #region 显示

        public FileExplorer()
        {
            InitializeComponent();

            // In the designer the control stops here, so no scroll viewer is looked up and no list
            // handlers are attached.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // This runs before the control is in a visual tree; UpdateScrollViewer applies the
            // list's template first, so the scroll viewer is found here already.
            UpdateScrollViewer();

            this.FilesListView.SelectionChanged += FilesListViewSelectionChanged;
            // Keys typed into the list feed the type-to-find search further down.
            this.FilesListView.KeyDown += FilesListView_PreviewKeyDown;
            // Passing true lets the handler run even when the header has already marked the drag
            // as handled, so column widths are clamped on every resize step.
            this.FilesListView.AddHandler(System.Windows.Controls.Primitives.Thumb.DragDeltaEvent, new DragDeltaEventHandler(Thumb_OnDragDelta), true);

            //屏蔽触摸设备边缘反馈效果
            this.FilesListView.ManipulationBoundaryFeedback += (sender, args) => { args.Handled = true; };

            // Only the Iwb layout is applied on load, since it needs the prefixed resources and
            // padding that UpdateView sets; otherwise the list keeps whatever view it already has.
            this.Loaded += (sender, args) =>
            {
                if (IsIwb)
                {
                    UpdateView();
                }
            };
        }

        /// <summary>
        /// A header click picks the direction: a header other than the last clicked one sorts
        /// descending, while the last clicked header flips its previous direction. For example,
        /// clicking Size three times gives descending, ascending, descending, and a following click
        /// on Name starts again at descending.
        /// </summary>
        private void DisplayListView_OnHeaderClick(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader clickHeader = e.OriginalSource as GridViewColumnHeader;

            // Headers with no Column or no content are ignored, so they never change the sort.
            if (clickHeader == null || clickHeader.Column?.Header == null)
                return;

            ListSortDirection direction = ListSortDirection.Descending;

            if (Equals(clickHeader, _lastHeader))
            {
                direction = _lastDescription == ListSortDirection.Ascending
                    ? ListSortDirection.Descending
                    : ListSortDirection.Ascending;
            }

            // The templates are swapped before _lastHeader moves on, because SetHeaderTemplate
            // resets the previous header to its plain template; when the same header is clicked
            // again it is reset and then at once given the template for its new direction.
            SetHeaderTemplate(clickHeader, direction);
            SetSortOrder(GetSortPropertyName(clickHeader), direction);

            _lastHeader = clickHeader;
            _lastDescription = direction;

            // Raised after the list is resorted, so handlers see the sort already applied.
            RaiseSortOrderChangedChanged();
        }

        /// <summary>
        /// The entry's Type always sorts first and uses the same direction as the chosen column, so
        /// entries stay grouped by type and a descending sort also reverses the order of those
        /// groups. Clearing first means the collection holds exactly these two keys.
        /// </summary>
        private void SetSortOrder(string sortName, ListSortDirection direction)
        {
            _sortDescriptionCollection.Clear();
            _sortDescriptionCollection.Add(new SortDescription(nameof(FileItem.Type), direction));
            _sortDescriptionCollection.Add(new SortDescription(sortName, direction));
            RefreshView();
        }

        /// <summary>
        /// The list's own sort keys are replaced wholesale by the private collection, then Refresh
        /// re-sorts the existing items.
        /// </summary>
        private void RefreshView()
        {
            FilesListView.Items.SortDescriptions.Clear();
            foreach (var desc in _sortDescriptionCollection)
            {
                FilesListView.Items.SortDescriptions.Add(desc);
            }

            FilesListView.Items.Refresh();
        }

        /// <summary>
        /// Header texts are compared with the localized strings of the current language, so a
        /// header must show exactly that text to sort by Size or DateTime; any other header,
        /// including one whose Header is not a string, sorts by Name.
        /// </summary>
        private static string GetSortPropertyName(GridViewColumnHeader clickHeader)
        {
            string headerText = clickHeader.Column.Header as string;
            if (headerText == Lang.Get("Lang.EasiExplorer.Size"))
            {
                return "Size";
            }
            else if (headerText == Lang.Get("Lang.EasiExplorer.DateTime"))
            {
                return "DateTime";
            }
            else
            {
                return "Name";
            }
        }

        private DataTemplate AscendHeaderDataTemplate
        {
            get => GetHeaderTemplate("AscendSortHeaderTemplate");
        }

        private DataTemplate DescendHeaderDataTemplate
        {
            get => GetHeaderTemplate("DescendSortHeaderTemplate");
        }

        private DataTemplate NormalHeaderDataTemplate
        {
            get => GetHeaderTemplate("NormalSortHeaderTemplate");
        }

        private DataTemplate IwbAscendHeaderDataTemplate
        {
            get => GetHeaderTemplate("IwbAscendSortHeaderTemplate");
        }

        private DataTemplate IwbDescendHeaderDataTemplate
        {
            get => GetHeaderTemplate("IwbDescendSortHeaderTemplate");
        }

        private DataTemplate IwbNormalHeaderDataTemplate
        {
            get => GetHeaderTemplate("IwbNormalSortHeaderTemplate");
        }

        /// <summary>
        /// Only this control's resource dictionary is searched, not its ancestors'; a missing key
        /// gives null, and a null ContentTemplate leaves the header with its default presentation.
        /// </summary>
        private DataTemplate GetHeaderTemplate(string resName)
        {
            if (String.IsNullOrEmpty(resName) || !Resources.Contains(resName))
            {
                return null;
            }

            return Resources[resName] as DataTemplate;
        }

        private void SetHeaderTemplate(GridViewColumnHeader clickHeader, ListSortDirection direction)
        {
            ClearLastHeaderTemplate();

            switch (direction)
            {
                case ListSortDirection.Ascending:
                    clickHeader.ContentTemplate = this.IsIwb
                        ? IwbAscendHeaderDataTemplate
                        : AscendHeaderDataTemplate;
                    break;
                case ListSortDirection.Descending:
                    clickHeader.ContentTemplate = this.IsIwb
                        ? IwbDescendHeaderDataTemplate
                        : DescendHeaderDataTemplate;
                    break;
            }
        }

        /// <summary>
        /// Puts the previously sorted header back to its unsorted template; the IsIwb value read
        /// now decides which one, not the value at the time it was sorted.
        /// </summary>
        private void ClearLastHeaderTemplate()
        {
            if (this._lastHeader != null)
            {
                _lastHeader.ContentTemplate = this.IsIwb ? IwbNormalHeaderDataTemplate : NormalHeaderDataTemplate;
            }
        }

        #endregion 显示

        #region decs

        /// <summary>
        /// The header and direction from the last click; _lastHeader starts null, so the first
        /// click on any header never consults _lastDescription.
        /// </summary>
        private GridViewColumnHeader _lastHeader;
        private ListSortDirection _lastDescription;

        #endregion decs

        #region Double Click

        /// <summary>
        /// The first tap's position and source, held until a second tap matches them or the timer
        /// clears them.
        /// </summary>
        private Point _fistPoint;
        private Object _fistItem;
        private DispatcherTimer _doubleTouchTimer;

        /// <summary>
        /// A touch completes a double tap when it lands on the same source as the pending tap and
        /// less than 12 units from it, measured in this control's coordinates. For example, taps at
        /// (100, 50) then (105, 58) are about 9.4 apart and raise DoubleClicked; a tap at (100, 65)
        /// is 15 apart and becomes the new pending tap instead.
        /// </summary>
        private void ViewItem_OnTouchDown(object sender, TouchEventArgs e)
        {
            var currentPoint = e.GetTouchPoint(this).Position;
            var vector = new Vector(currentPoint.X - _fistPoint.X, currentPoint.Y - _fistPoint.Y);
            if (vector.Length < 12 && e.Source == this._fistItem)
            {
                e.Handled = true;
                ResetDoubleTouch();
                DoDoubleClick(sender);
                return;
            }

            // Any touch that does not complete a pair becomes the pending tap and starts the
            // timer.
            _fistPoint = currentPoint;
            _fistItem = e.Source;
            StartDoubleTouchTimer();
        }

        private void ResetDoubleTouch()
        {
            _doubleTouchTimer.Stop();
            _fistPoint = default;
            _fistItem = null;
        }

        private void StartDoubleTouchTimer()
        {
            if (this._doubleTouchTimer == null)
            {
                InitiaDoubleTouchTimer();
            }

            this._doubleTouchTimer.Start();
        }

        /// <summary>
        /// The timer is created on first use and reused; each tick clears the pending tap after 500
        /// ms.
        /// </summary>
        private void InitiaDoubleTouchTimer()
        {
            this._doubleTouchTimer = new DispatcherTimer();
            _doubleTouchTimer.Interval = TimeSpan.FromMilliseconds(500);
            _doubleTouchTimer.Tick += DoubleTouchTimer_OnTick;
        }

        private void DoubleTouchTimer_OnTick(object sender, EventArgs e)
        {
            ResetDoubleTouch();
        }

        /// <summary>
        /// Only a double click made with the left button held raises DoubleClicked. e.Source is
        /// passed on and cast to ListViewItem by DoDoubleClick, so this handler belongs on the item
        /// containers.
        /// </summary>
        private void ViewItem_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            DoDoubleClick(e.Source);
        }

        /// <summary>
        /// sender is cast directly to ListViewItem, so this handler must sit on a list item
        /// container; a container whose content is not a FileItem is ignored.
        /// </summary>
        private void ViewItem_OnMouseSingleClick(object sender, MouseButtonEventArgs e)
        {
            if (!(((System.Windows.Controls.ListViewItem)sender).Content is FileItem item))
                return;

            RaiseClicked(item);
        }

        private void ViewItem_OnKeyEnterKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
                return;

            if (!(((System.Windows.Controls.ListViewItem)sender).Content is FileItem item))
                return;

            // Marked handled so the Enter press does not also reach the list's own key handling.
            e.Handled = true;
            RaiseEnterKeyDown(item);
        }

        /// <summary>
        /// clickItem must be a ListViewItem; the touch path passes the handler's sender and the
        /// mouse path the event source.
        /// </summary>
        private void DoDoubleClick(object clickItem)
        {
            if (!(((System.Windows.Controls.ListViewItem)clickItem).Content is FileItem item))
                return;

            RaiseDoubleClicked(item);
        }

        #endregion Double Click

        /// <summary>
        /// Limits for column widths while dragging; MinHeaderWidth also serves as the right padding
        /// of the Iwb grid view.
        /// </summary>
        private const double MinHeaderWidth = 40d;
        private const double MaxHeaderWidth = 400d;

        /// <summary>
        /// Runs on each drag step and clamps the column afterwards; for example, dragging a column
        /// to 30 sets it to 40, and to 450 sets it to 400. OriginalSource is cast to Thumb, and
        /// drags whose thumb is not templated by a column header are ignored.
        /// </summary>
        private void Thumb_OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            if (!(((System.Windows.Controls.Primitives.Thumb)e.OriginalSource).TemplatedParent is GridViewColumnHeader colunmHead))
                return;

            var col = colunmHead.Column;
            if (col.ActualWidth < MinHeaderWidth)
            {
                col.Width = MinHeaderWidth;
            }

            if (col.ActualWidth > MaxHeaderWidth)
            {
                col.Width = MaxHeaderWidth;
            }
        }

        /// <summary>
        /// Reports the file-only selection, so this event fires on every list selection change,
        /// even when only non-file entries were added or removed.
        /// </summary>
        private void FilesListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.RaiseSelectionChanged(this.SelectedItems.ToArray());
        }

        #region 重命名

        /// <summary>
        /// Set by Enter just before committing, so the LostFocus that follows is skipped once and
        /// the same name is not submitted twice.
        /// </summary>
        private bool _isRenamed;

        /// <summary>
        /// Handlers are attached when the rename box appears and detached when it hides, so a box
        /// shown again does not collect duplicate handlers. Focus and full selection are deferred
        /// through DispatcherTask instead of done at once.
        /// </summary>
        private void RenameTextBox_OnIsVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            if (textBox == null)
                return;

            if (!(bool)e.NewValue)
            {
                textBox.LostFocus -= RenameTextBox_OnLostFocus;
                textBox.KeyDown -= RenameTextBox_OnKeyDown;
            }
            else
            {
                textBox.LostFocus += RenameTextBox_OnLostFocus;
                textBox.KeyDown += RenameTextBox_OnKeyDown;
                DispatcherTask.Start(150, () =>
                {
                    textBox.Focus();
                    textBox.SelectAll();
                });
            }
        }

        /// <summary>
        /// Losing focus commits the typed name, unless an Enter commit just happened.
        /// </summary>
        private void RenameTextBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (_isRenamed)
            {
                _isRenamed = false;
                return;
            }

            FileItemRenameByTextBox(sender);
        }

        private void RenameTextBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                _isRenamed = true;
                FileItemRenameByTextBox(sender);
            }
        }

        /// <summary>
        /// The rename box's DataContext must be the FileItem being renamed; anything else is
        /// ignored.
        /// </summary>
        private void FileItemRenameByTextBox(object sender)
        {
            var textBox = sender as TextBox;
            var item = textBox?.DataContext as FileItem;

            if (item == null)
                return;

            FileItemRename(item, textBox.Text);
        }

        /// <summary>
        /// The item takes the new name only when the provider reports success; a failed rename
        /// keeps the old name after the message box. Either way the item leaves the renaming
        /// state. FileProvider must be set before a rename starts.
        /// </summary>
        private void FileItemRename(FileItem fileItem, string newName)
        {
            if (!FileProvider.Rename(fileItem, newName))
            {
                MessageBox.Show("Rename failed");
            }
            else
            {
                fileItem.Name.Content = newName;
            }

            fileItem.State = FileState.Normal;
        }

        #endregion 重命名

        #region 视图交互

        /// <summary>
        /// UpdateView runs first; looking up the scroll viewer before the view changes would keep
        /// the one from the old template.
        /// </summary>
        private static void OnViewStateChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var explorer = (FileExplorer)d;
            explorer.UpdateView();
            explorer.UpdateScrollViewer();
        }

        /// <summary>
        /// Resource keys come from the ViewState name: GridView looks up "GridView" and
        /// "GridViewItemContainerStyle", and with IsIwb "IwbGridView" and
        /// "IwbGridViewItemContainerStyle". FindResource throws when a key is missing, so each
        /// ViewState value needs both resources, in the Iwb form too when IsIwb is set.
        /// </summary>
        private void UpdateView()
        {
            string viewStyle = this.ViewState.ToString();
            if (this.IsIwb)
            {
                viewStyle = "Iwb" + viewStyle;

                if (ViewState == ViewState.GridView)
                {
                    // In the Iwb grid view the scroll content is padded 8 on the left and
                    // MinHeaderWidth (40) on the right and the list margin is cleared; other Iwb
                    // views drop the padding and use a small margin instead.
                    FilesListView.SetValue(Helper.ScrollViewerHelper.ScrollViewerPaddingProperty, new Thickness(8.0, 0, MinHeaderWidth, 0));
                    FilesListView.Margin = new Thickness();
                }
                else
                {
                    FilesListView.SetValue(Helper.ScrollViewerHelper.ScrollViewerPaddingProperty, new Thickness());
                    FilesListView.Margin = new Thickness(2.0, 2.0, 3.0, 0);
                }
            }

            var itemContainerStyle = viewStyle + nameof(ItemsControl.ItemContainerStyle);
            FilesListView.View = (ViewBase)FindResource(viewStyle);
            FilesListView.ItemContainerStyle = (Style)FindResource(itemContainerStyle);
        }

        #endregion 视图交互

        #region 滚动

        /// <summary>
        /// Declared without override, so it hides UIElement.Focus: calls through this type focus
        /// the list, while calls through a base-typed reference focus the control itself.
        /// </summary>
        public bool Focus()
        {
            return FilesListView.Focus();
        }

        /// <summary>
        /// 滚动条滚动到指定纵坐标.
        /// </summary>
        /// <param name="offset">The offset.</param>
        public void ScrollToVerticalOffset(double offset)
        {
            // _scrollViewer is null in the designer, since the constructor returns before the
            // lookup.
            _scrollViewer.ScrollToVerticalOffset(offset);
        }

        /// <summary>
        /// 得到滚动条当前纵坐标.
        /// </summary>
        public double GetCurrentVerticalOffset()
        {
            return _scrollViewer.VerticalOffset;
        }

        /// <summary>
        /// Drives type-to-find and ignores keys pressed with any modifier. Each key that ParseKey
        /// turns into text is appended to the buffer and the first item starting with it is
        /// selected; for example R then E typed before the timer ticks search for "RE", matching
        /// "report.txt" regardless of case. _inputName starts null, which string concatenation
        /// treats as empty.
        /// </summary>
        private void FilesListView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.Modifiers != ModifierKeys.None)
            {
                return;
            }

            if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down)
            {
                e.Handled = true;
            }

            string key = ParseKey(e.Key);
            if (String.IsNullOrEmpty(key))
            {
                return;
            }

            _inputName += key;
            StartKeyTimer();
            ScrollToItem(_inputName);
        }

        /// <summary>
        /// The ScrollViewer inside the list's current template, used for offsets and for the row
        /// width in type-to-find.
        /// </summary>
        private ScrollViewer _scrollViewer;

        private void UpdateScrollViewer()
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // A new view changes the list's template, so it is applied before the lookup.
            this.FilesListView.ApplyTemplate();
            _scrollViewer = VisualTreeHelperEx.FindDescendantByType<ScrollViewer>(this.FilesListView);
        }

        /// <summary>
        /// The buffer timer, the text typed so far, and the measured size of one item container
        /// including its margins.
        /// </summary>
        private DispatcherTimer _keyInputTimer;
        private string _inputName;
        private Size _itemSize;

        /// <summary>
        /// Each tick stops the timer and empties the buffer, so the next key starts a new search.
        /// </summary>
        private void InitiaKeyInputTimer()
        {
            this._keyInputTimer = new DispatcherTimer();
            _keyInputTimer.Interval = TimeSpan.FromMilliseconds(300);
            _keyInputTimer.Tick += (s, e) =>
            {
                this._keyInputTimer.Stop();
                this._inputName = String.Empty;
            };
        }

        private void StartKeyTimer()
        {
            if (this._keyInputTimer == null)
            {
                InitiaKeyInputTimer();
            }

            this._keyInputTimer.Start();
        }

        /// <summary>
        /// Walks ItemsSource in source order and acts on the first name that starts with the typed
        /// text, ignoring case; with no match nothing changes. Grid view relies on ScrollIntoView,
        /// while other layouts compute the row offset by hand from the container size.
        /// </summary>
        private void ScrollToItem(string value)
        {
            foreach (var item in this.FilesListView.ItemsSource.OfType<FileItem>().ToList())
            {
                if (!item.Name.Content.StartsWith(value, StringComparison.CurrentCultureIgnoreCase))
                    continue;

                this.FilesListView.SelectedItem = item;
                if (this.ViewState == ViewState.GridView)
                {
                    this.FilesListView.ScrollIntoView(this.FilesListView.SelectedItem);
                }
                else
                {
                    if (_itemSize.Width < 1)
                    {
                        InitiaItemSize();
                    }

                    // Items per row is the viewport width over one item's width including margins.
                    // For example, 700 / 160 gives 4, so index 9 lands on row 2 and the offset is
                    // 2 * item height. The int cast truncates toward zero, and a row holds at least
                    // one item, as the wrap panel places one even when the viewport is narrower.
                    int cellsOfLine = Math.Max(1, (int)(this._scrollViewer.ActualWidth / this._itemSize.Width));
                    // Integer division picks the row.
                    var offset = this.FilesListView.SelectedIndex / cellsOfLine * this._itemSize.Height;
                    this._scrollViewer.ScrollToVerticalOffset(offset);
                }

                break;
            }
        }

        /// <summary>
        /// Takes the first container found in the list's visual tree; if none exists yet the size
        /// stays zero and is tried again on the next search. Once measured it is kept.
        /// </summary>
        private void InitiaItemSize()
        {
            var item = VisualTreeHelperEx.FindDescendantByType<ListViewItem>(this.FilesListView);

            if (item != null)
            {
                _itemSize.Width = item.ActualWidth + item.Margin.Left + item.Margin.Right;
                _itemSize.Height = item.ActualHeight + item.Margin.Top + item.Margin.Bottom;
            }
        }

        /// <summary>
        /// Turns a key into text by the length of its name: one-character names such as "A" are
        /// kept, two-character names starting with D give their digit (D7 gives "7"),
        /// seven-character names starting with NumPad give theirs (NumPad3 gives "3"), and names of
        /// any other length give an empty string, which the caller ignores.
        /// </summary>
        private string ParseKey(Key key)
        {
            string str = key.ToString();
            switch (key.ToString().Length)
            {
                case 2:
                    if (!str.StartsWith("D"))
                    {
                        break;
                    }
                    str = str.Substring(1);
                    break;

                case 7:
                    if (!str.StartsWith("NumPad"))
                    {
                        break;
                    }
                    str = str.Substring(6);
                    break;

                case 1:
                    break;

                default:
                    str = String.Empty;
                    break;
            }

            return str;
        }

        #endregion 滚动
    }
}
