/*
 * Implements a WPF table cell that wraps a rich text editor and reports its activity to the owning
 * table through bubbling routed events. Mouse preview handlers treat a press near an edge as a
 * border drag: they raise ContentSizeChanging while the pointer moves and ContentSizeChanged on
 * release. A short click elsewhere selects the cell, or enters editing if the cell is already
 * single-selected. Arrow keys and Tab move selection out of the cell when the caret is at a
 * document boundary or the editor is read-only, and typing a valid key into a read-only cell
 * starts editing. The _isLoading flag stays true until the first Loaded and during
 * SetCellSaveInfo, and suppresses border refresh events while state is being restored.
 * GetCellSaveInfo and SetCellSaveInfo round-trip spans, merge flags, rich text, erasable state,
 * custom background, remark, border style and a non-default text margin.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Controls.Texts;
using Sytazo.Paint.Remark;
using Sytazo.Paint.Table.Extensions;
using Sytazo.Windows.Controls;
using Sytazo.Windows.Mathematics;
using Sytazo.Windows.TextEditorPlus;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Storage;
using Sytazo.Windows.TextEditorPlus.Utils;
using Sytazo.Windows.TextEditorPlus.Utils.CaretPosition;
using Brush = System.Windows.Media.Brush;
using Size = System.Windows.Size;
using StdBrush = Sytazo.Storage.Standard.Brush;
using TextEditor = Sytazo.Windows.TextEditorPlus.TextEditor;

namespace Sytazo.Paint.Table
{
    /// <summary>
    ///     表格单元格，只能得到相对稳定的、一体化的数据，保证动画
    /// </summary>
    public partial class TableCell : UserControl, IRemarkParentControl
    {
        
        /// <summary>
        /// 封面填充
        /// </summary> 
        public static readonly DependencyProperty CoverFillProperty =
            DependencyProperty.Register("CoverFill", typeof(Brush), typeof(TableCell),
                new PropertyMetadata(Sytazo.Windows.Media.BrushCreator.GetOrCreate("#FF52E0A4"))); 
        /// <summary>
        ///     选中单元格
        /// </summary>
        public static readonly RoutedEvent CellSelectedEvent = EventManager.RegisterRoutedEvent("CellSelectedEvent",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TableCell));

        /// <summary>
        /// Carries the click point relative to the editor's text area and is raised when the
        /// display or cover button is clicked in display mode.
        /// </summary>
        public static readonly RoutedEvent CellClickedEvent = EventManager.RegisterRoutedEvent("CellClickedEvent",
            RoutingStrategy.Bubble,
            typeof(EventHandler<CellRoutedEventArgs>), typeof(TableCell));

        /// <summary>
        /// Raised with a CellPosition direction when arrow keys or Tab move selection out of this
        /// cell.
        /// </summary>
        public static readonly RoutedEvent CellSelectionChangedEvent =
            EventManager.RegisterRoutedEvent("CellSelectionChangedEvent", RoutingStrategy.Bubble,
                typeof(EventHandler<SelectionChangedRoutedEventArgs>), typeof(TableCell));

        /// <summary>
        /// Raised repeatedly while an edge is dragged; the args hold the boundary index and the
        /// distance from the press point.
        /// </summary>
        public static readonly RoutedEvent ContentSizeChangingEvent = EventManager.RegisterRoutedEvent(
            "ContentSizeChangingEvent", RoutingStrategy.Bubble, typeof(EventHandler<ContentSizeChangedRoutedEventArgs>),
            typeof(TableCell));

        /// <summary>
        /// Raised once when an edge drag ends; it carries no row or column data when the pointer
        /// did not move along the dragged axis.
        /// </summary>
        public static readonly RoutedEvent ContentSizeChangedEvent =
            EventManager.RegisterRoutedEvent("ContentSizeChangedEvent", RoutingStrategy.Bubble
                , typeof(EventHandler<ContentSizeChangedRoutedEventArgs>), typeof(TableCell));

        /// <summary>
        /// Raised by RefreshLayout with the height the text needs, which is the document height
        /// plus vertical padding.
        /// </summary>
        public static readonly RoutedEvent ContentChangedEvent =
            EventManager.RegisterRoutedEvent("ContentChangedEvent", RoutingStrategy.Bubble
                , typeof(EventHandler<ContentChangedRoutedEventArgs>), typeof(TableCell));

        /// <summary>
        /// Raised when the cell enters text editing, from EditText or from typing into a read-only
        /// cell.
        /// </summary>
        public static readonly RoutedEvent EditCellTextEvent =
            EventManager.RegisterRoutedEvent("EditCellTextEvent", RoutingStrategy.Bubble
                , typeof(RoutedEventHandler), typeof(TableCell));

        /// <summary>
        /// Raised when Delete or Backspace is pressed while the editor is not editable.
        /// </summary>
        public static readonly RoutedEvent DeleteCellContentEvent =
            EventManager.RegisterRoutedEvent("DeleteCellContentEvent", RoutingStrategy.Bubble
                , typeof(RoutedEventHandler), typeof(TableCell));
        
        /// <summary>
        /// Raised when the editor loses focus; the handler is only wired on first load when the
        /// cell is not in a slide.
        /// </summary>
        public static readonly RoutedEvent EndEditEvent =
            EventManager.RegisterRoutedEvent("EndEditEvent", RoutingStrategy.Bubble
                , typeof(RoutedEventHandler), typeof(TableCell));
        
        /// <summary>
        /// Padding is split evenly, so hPadding 24 gives a margin of 12 on the left and right and
        /// HorizontalPadding returns 24 again.
        /// </summary>
        public TableCell(int row, int column, double hPadding, double vPadding)
        {
            // Must run first, because it creates CellEditor, which every following line
            // configures.
            InitializeComponent();
            Id = Guid.NewGuid().ToString();
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
            CellEditor.TextVerticalAlignment = VerticalAlignment.Top;
            CellEditor.TextHorizontalAlignment = TextAlignment.Left;
            CellEditor.VerticalAlignment = VerticalAlignment.Top;
            // The editor's height follows its content, so DocumentSize drives the height reported
            // by RefreshLayout.
            CellEditor.SizeToContent = SizeToContent.Height;
            CellEditor.FontSize = 24;
            // The cell starts read-only; editing is entered through EditText or by typing a valid
            // key.
            CellEditor.IsEditable = false;
            CellEditor.CurrentFeature.Exclusive(Sytazo.Windows.TextEditorPlus.Document.Features.HyperlinkMouseHotReadOnlyFeature,
                Sytazo.Windows.TextEditorPlus.Document.Features.DragTextReadOnlyFeature);
            Row = row;
            Column = column;
            CellEditor.Margin = new Thickness(hPadding / 2, vPadding / 2, hPadding / 2, vPadding / 2);
            // Copies the editor's foreground, size and weight into DefaultRunProperty so new text
            // picks them up.
            SetDefaultTextStyle();

            // Loaded can fire more than once; TableCell_Loaded uses _isLoading to do its one-time
            // wiring only on the first call.
            Loaded += TableCell_Loaded;
            Unloaded += TableCell_Unloaded;
            // OnSizeChanged unsubscribes itself, so only the first size change refreshes the
            // remark layout.
            SizeChanged += OnSizeChanged;
        }
        

        /// <summary>
        /// The padding values are derived from the editor margin, so restoring a margin in
        /// SetExtensionSaveInfo also changes padding and the editor width.
        /// </summary>
        public Thickness TextEditorMargin => CellEditor.Margin;

        public double HorizontalPadding => TextEditorMargin.Left + TextEditorMargin.Right;

        public double VerticalPadding => TextEditorMargin.Top + TextEditorMargin.Bottom;

        /// <summary>
        /// Saving compares the editor margin with this value and stores a margin extension only
        /// when they differ.
        /// </summary>
        public static Thickness DefaultTextMargin => new Thickness(12, 12, 12, 12);


        #region TheCell border线型

        /// <summary>
        /// 封面填充
        /// </summary>
        public Brush CoverFill
        {
            get => (Brush) GetValue(CoverFillProperty);
            set => SetValue(CoverFillProperty, value);
        }

        /// <summary>
        /// Holds the current border style; its PropertyChanged is subscribed so edits to the style
        /// object also trigger a border refresh.
        /// </summary>
        private TableCellBorderStyle tableCellBorderStyle;
        public TableCellBorderStyle TableCellBorderStyle
        {
            get => tableCellBorderStyle;
            set => SetTableCellBorderStylePropertyValue(ref tableCellBorderStyle, value);
        }
        
        /// <summary>
        /// Returns early when the same instance is assigned again. Otherwise the old style is
        /// unsubscribed and the refresh event is raised unless _isLoading, so styles restored
        /// during load stay silent. The new style is still subscribed in that case, so later edits
        /// to it do refresh the border.
        /// </summary>
        private void SetTableCellBorderStylePropertyValue(ref TableCellBorderStyle property, TableCellBorderStyle value)
        {
            if (ReferenceEquals(property, value)) return;

            if (property != null)
            {
                property.PropertyChanged -= TableCellBorderStyle_PropertyChanged;
            }

            property = value;

            // 不是加载中，就更新边界线

            if (!_isLoading)
            {
                UpdateTableCellBorder();
            }

            if (property != null)
            {
                // Removing before adding keeps a single subscription when the same style is
                // assigned again. The handler is detached from a style that gets replaced.
                property.PropertyChanged -= TableCellBorderStyle_PropertyChanged;
                property.PropertyChanged += TableCellBorderStyle_PropertyChanged;
            }
        }

        private void TableCellBorderStyle_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateTableCellBorder();
        }
        
        
        /// <summary>
        /// 更新单元格边界线
        /// Table Cell Border 
        /// </summary>
        private void UpdateTableCellBorder()
        {
            // 触发事件   由 Table UserControl 进行订阅重绘边界线
            TableCellAttachedRoutedEventExtension.RaiseRefreshTableCellBorderEvent(this);
        }

        /// <summary>
        /// 清除 TableCellBorder 设置
        /// </summary>
        public void CleanTableCellBorderStyle()
        {
            // Goes through the setter, so the old style is unsubscribed and a refresh is raised
            // unless the cell is loading.
            TableCellBorderStyle = null;
        }
        #endregion
        
        private int row;

        /// <summary>
        /// Changing the row re-evaluates DisplayActionButton visibility, because
        /// UpdateDisplayInteraction shows it for Row 1.
        /// </summary>
        public int Row
        {
            get => row;
            set
            {
                row = value;
                UpdateDisplayInteraction();
            }
        }

        private int column;

        public int Column
        {
            get => column;
            set => column = value;
        }

        /// <summary>
        /// Spans default to 1; CreateArgsByPoint adds them to find the index of the far right or
        /// bottom boundary.
        /// </summary>
        private int rowSpan = 1;

        public int RowSpan
        {
            get => rowSpan;
            set => rowSpan = value;
        }

        private int columnSpan = 1;

        public int ColumnSpan
        {
            get => columnSpan;
            set => columnSpan = value;
        }

        /// <summary>
        /// When either merge flag is set, document size changes do not call RefreshLayout.
        /// </summary>
        private bool horizonMerged;

        public bool HorizonMerged
        {
            get => horizonMerged;
            set => horizonMerged = value;
        }

        private bool verticalMerged;

        public bool VerticalMerged
        {
            get => verticalMerged;
            set => verticalMerged = value;
        }

        private string id;

        public string Id
        {
            get => id;
            set => id = value;
        }

        /// <summary>
        /// The edge hit band is twice this value, so 3 means within 6 units of an edge.
        /// </summary>
        private double splitThickness = 3;

        public double SplitThickness
        {
            get => splitThickness;
            set => splitThickness = value;
        }


        /// <summary>
        /// Set only by SetDiffBackground and cleared by SetCellFromSkin; GetCellSaveInfo stores
        /// Background only while it is true.
        /// </summary>
        private bool customBackgroundSetted;

        public bool CustomBackgroundSetted
        {
            get => customBackgroundSetted;
            set => customBackgroundSetted = value;
        }


        /// <summary>
        /// The setter clamps Width to at least HorizontalPadding and then sizes the editor as Width
        /// minus padding minus visible remark width, with a minimum of 1. For example, width 200,
        /// padding 24 and a visible remark of 32 give an editor width of 144. A requested width of
        /// 20 with padding 24 gives Width 24 and an editor width of 1.
        /// </summary>
        public double CellWidth
        {
            get => Width;

            set
            {
                Width = Math.Max(value, HorizontalPadding);
                CellEditor.Width = CalculateCellEditorWidth;
            }
        }
        
        /// <summary>
        /// 计算 CellEditor 宽度
        /// </summary>
        private double CalculateCellEditorWidth => Math.Max(1, Width - HorizontalPadding-GetRemarkWidth());

        /// <summary>
        /// Backed by TableElement's attached property. While true, the drag handlers exit early and
        /// clicks on the buttons raise CellClicked.
        /// </summary>
        public bool IsDisplaying
        {
            get => (bool) GetValue(TableElement.IsDisplayingProperty);
            set => SetValue(TableElement.IsDisplayingProperty, value);
        }

        private bool erasable;


        public bool IsErasable
        {
            // The getter reads the stored flag, not the cover's visibility, so it reports the
            // requested state even while the cover animates.
            get => erasable;
            // The field is stored before SetErasable so that StoryBoard_Completed, which reads the
            // field, applies the new value.
            set
            {
                erasable = value;
                SetErasable(value);
                UpdateDisplayInteraction();
            }
        }

        private bool isElementSelected;

        public bool IsElementSelected
        {
            get => isElementSelected;
            set
            {
                // Clearing the selection resets Cursor so a drag cursor set while hovering an edge
                // does not remain.
                isElementSelected = value;
                if (value == false)
                {
                    Cursor = null;
                }
            }
        }
        
        /// <summary>
        /// In a slide, mouse handlers ignore an unselected cell, Enter does not end editing, and
        /// focus loss does not raise EndEdit.
        /// </summary>
        private bool isInSlide;

        public bool IsInSlide
        {
            get => isInSlide;
            set => isInSlide = value;
        }

        public string Text
        {
            get => CellEditor.Text;
            set => CellEditor.Text = value;
        }

        /// <summary>
        /// Reports whether the editor is in edit mode; this is separate from IsEditable, which only
        /// gates click selection.
        /// </summary>
        public bool IsEditing => CellEditor.IsEditable;
        
        /// <summary>
        /// Checked only in the mouse-up handler before a short click calls Select.
        /// </summary>
        private bool _isEditable = true;
        /// <summary>
        /// 是否可编辑
        /// </summary>
        public bool IsEditable
        {
            get => _isEditable;
            set => _isEditable = value;
        }

        
        /// <summary>
        /// Exposes the inner editor as the cell's TextEditor.
        /// </summary>
        public new PaintTextEditor TextEditor => CellEditor;

        #region 宽高变化修改CelEditor渲染方式与文本大小

        /// <summary>
        /// When a remark exists, gives it the slide and undo provider, recomputes the editor width
        /// through OnRefresh and shows the remark marker. The handler is detached whether or not a
        /// remark exists.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (HasRemark)
            {
                RemarkController.SetSlideAndUndoRedoProvider(Framework.Slide.GetSlide(this),Framework.Board.GetUndoRedoProvider(this),null);
                OnRefresh();
                RemarkController.ShowIsAttachedAndIsShowed();
            }
            SizeChanged -= OnSizeChanged;
        }

        /// <summary>
        /// Removes the height watcher that TableCell_Loaded attaches.
        /// </summary>
        private void TableCell_Unloaded(object sender, RoutedEventArgs e)
        {
            DependencyPropertyDescriptor.FromProperty(HeightProperty, typeof(FrameworkElement)).RemoveValueChanged(this,
                HeightChanged);
        }

        /// <summary>
        /// Lowers MinHeight whenever Height drops below it, so an explicit height wins. For
        /// example, MinHeight 20 with Height set to 15 makes MinHeight 15.
        /// </summary>
        private void HeightChanged(object sender, EventArgs e)
        {
            if (MinHeight > Height)
            {
                MinHeight = Height;
            }
        }
        #endregion

        /// <summary>
        /// SetDefaultTextStyle is called last so the default run copies the header values just
        /// assigned.
        /// </summary>
        public void SetHeaderTextStyle(double fontSize, Brush foreground)
        {
            CellEditor.FontSize = fontSize;
            CellEditor.FontWeight = FontWeights.Bold;
            CellEditor.Foreground = foreground;
            SetDefaultTextStyle();
        }

        private void SetDefaultTextStyle()
        {
            CellEditor.DefaultRunProperty.Foreground = CellEditor.Foreground;
            CellEditor.DefaultRunProperty.FontSize = CellEditor.FontSize;
            CellEditor.DefaultRunProperty.FontWeight = CellEditor.FontWeight;
        }

        /// <summary>
        /// True from construction until the end of the first Loaded, and again inside
        /// SetCellSaveInfo; it suppresses border refreshes.
        /// </summary>
        private bool _isLoading = true;

        /// <summary>
        /// The first load shows the cover if the cell is erasable and wires the editor events,
        /// removing document handlers before adding them so each is attached once. The LostFocus
        /// lambda is anonymous, so it is added only in this first-load block. Every load then
        /// resizes the editor and re-attaches the height watcher.
        /// </summary>
        private void TableCell_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoading)
            {
                CoverButton.Visibility = IsErasable ? Visibility.Visible : Visibility.Collapsed;
                UpdateDisplayInteraction(); 
                CellEditor.DocumentSizeChanged -= TextView_DocumentSizeChanged;
                CellEditor.DocumentChanged -= CellEditorOnDocumentChanged;
                if (!IsInSlide)
                {
                    CellEditor.LostFocus += (s,ee) =>
                    {//失去焦点时触发结束编辑事件
                        RaiseEvent(new RoutedEventArgs(EndEditEvent,this));
                    };
                }

                
                CellEditor.DocumentSizeChanged += TextView_DocumentSizeChanged;
                CellEditor.DocumentChanged += CellEditorOnDocumentChanged;
            }


            // The editor gets the width left after padding and a visible remark, and the cell
            // height minus vertical padding, clamped at zero.
            CellEditor.Width = CalculateCellEditorWidth;
           
            CellEditor.Height = Math.Max(0, Height - VerticalPadding);
            CellEditor.ForceRedraw();
            
            _isLoading = false;

            // Removing before adding keeps a single HeightChanged subscription across repeated
            // Loaded events.
            DependencyPropertyDescriptor.FromProperty(HeightProperty, typeof(FrameworkElement)).RemoveValueChanged(this,
                HeightChanged);
            DependencyPropertyDescriptor.FromProperty(HeightProperty, typeof(FrameworkElement)).AddValueChanged(this,
                HeightChanged);
        }

        /// <summary>
        /// Restores height-follows-content after every document edit.
        /// </summary>
        private void CellEditorOnDocumentChanged(object sender, CharChangeRoutedEventArgs e)
        {
            CellEditor.SizeToContent = SizeToContent.Height;
        }

        /// <summary>
        /// Non-merged cells report their text height to the table through RefreshLayout.
        /// </summary>
        private void TextView_DocumentSizeChanged(object sender, ValueChangedRoutedEventArgs<Size> valueChangedRoutedEventArgs)
        {
            if (HorizonMerged || VerticalMerged)
                return;
            RefreshLayout();
        }
        /// <summary>
        /// 更新显示和交互
        /// </summary>
        private void UpdateDisplayInteraction()
        {
            // Does nothing outside display mode, which leaves the button's visibility unchanged;
            // in display mode the button shows for erasable cells and for Row 1.
            if (!IsDisplaying)
                return;
            DisplayActionButton.Visibility = IsErasable || Row == 1 ? Visibility.Visible : Visibility.Collapsed;
        }

        public void SetDiffBackground(Brush brush)
        {
            Background = brush;
            CustomBackgroundSetted = true;
            InvalidateVisual();
        }


        /// <summary>
        /// Detaches DocumentSizeChanged around SetRichText so loading text raises no
        /// ContentChanged; DocumentChanged stays attached.
        /// </summary>
        public void SetTextWithoutChangedEvent(RichTextSaveInfo text)
        {
            CellEditor.DocumentSizeChanged -= TextView_DocumentSizeChanged;
            CellEditor.SetRichText(text, true);
            CellEditor.DocumentSizeChanged += TextView_DocumentSizeChanged;
        }

        /// <summary>
        /// Returns only when there is nothing to hide: the cell is not displaying, the cover is not
        /// visible and erasable is false. Otherwise the cover is shown and animated between a
        /// hidden margin (top of -Height, above the cell) and its current margin. For example, with
        /// Height 60 and erasable true it slides down from top -60.
        /// </summary>
        private void SetErasable(bool erasable)
        {
            if (!IsDisplaying && CoverButton.Visibility != Visibility.Visible && !erasable)
                return;
            CoverButton.Visibility = Visibility.Visible;
            CoverButton.Tag = "Erased";

            var storyboard = (Storyboard) FindResource("SetCoverStoryboard");
            var animation = (ThicknessAnimation) storyboard.Children[0];
            var hidden = new Thickness(0, -Height, 0, 0);
            animation.From = erasable ? hidden : CoverButton.Margin;
            animation.To = erasable ? CoverButton.Margin : hidden;
            // The storyboard is a shared resource, so removing before adding keeps one Completed
            // handler.
            storyboard.Completed -= StoryBoard_Completed;
            storyboard.Completed += StoryBoard_Completed;
            storyboard.Begin();
        }

        /// <summary>
        /// The storyboard has FillBehavior Stop, so the margin reverts when it finishes; SetCover
        /// then sets the final visibility from the field, so the last assigned value wins.
        /// </summary>
        private void StoryBoard_Completed(object sender, EventArgs e)
        {
            SetCover(erasable);
        }


        /// <summary>
        /// Sets the tag and visibility together and always makes the editor read-only.
        /// </summary>
        public void SetCover(bool isVisibility)
        {
            CoverButton.Tag = isVisibility ? "Erased" : "";
            CoverButton.Visibility = isVisibility ? Visibility.Visible : Visibility.Collapsed;
            CellEditor.IsEditable = false;
        }


        /// <summary>
        /// The background comes from the skin row. Double-header skins also set font size, centre
        /// the text, bold column 1 and use the header foreground. CustomBackgroundSetted is cleared
        /// so the skin background is not saved.
        /// </summary>
        public void SetCellFromSkin(TableSkin skin)
        {
            Background = skin.GetFillBrushFromRow(Row);
            if (skin.DoubleHeader)
            {
                CellEditor.FontSize = skin.CellFontSize;
                if (Column == 1)
                {
                    CellEditor.FontWeight = FontWeights.Bold;
                }
            
                CellEditor.TextHorizontalAlignment = TextAlignment.Center;
                SetVerticalAlignment(VerticalAlignment.Center);
                CellEditor.Foreground = skin.HeaderForeground;
            }

            CustomBackgroundSetted = false;
            InvalidateVisual();
        }


        /// <summary>
        /// For example, a document height of 40 with a vertical padding of 24 reports a height of
        /// 64.
        /// </summary>
        public void RefreshLayout()
        {
            var args = new ContentChangedRoutedEventArgs(ContentChangedEvent, this)
            {
                Row = Row,
                Height = CellEditor.DocumentSize.Height + VerticalPadding
            };
            RaiseEvent(args);
        }

        /// <summary>
        /// Does nothing when the visibility is unchanged. Showing the cover clears the text
        /// selection, leaves edit mode and clears SingleSelected, so the next click selects rather
        /// than edits.
        /// </summary>
        public void SetSelectedCoverVisibility(Visibility visibility)
        {
            if (SelectedCover.Visibility == visibility)
                return;
            SelectedCover.Visibility = visibility;
            if (visibility != Visibility.Visible) return;
            CellEditor.ClearSelection();
            CellEditor.IsEditable = false;
            SingleSelected = false;
        }

        #region 存储

        public CellSaveInfo GetCellSaveInfo()
        {
            var cell = new CellSaveInfo
            {
                HMerged = HorizonMerged,
                VMerged = VerticalMerged,
                RowSpan = RowSpan,
                ColumnSpan = ColumnSpan,
                Text = new Paint.Framework.TextSaveInfo {RichText = CellEditor.GetRichText()},
                IsErasable = IsErasable,
                Row = Row,
                Column = Column,
                Remark = HasRemark ? GetRemarkSaveInfo() : null
            };
            // Adds the border style and text margin extensions after the base fields are set.
            GetExtensionSaveInfo(cell);
            // A skin-derived background is not stored; SetCellFromSkin reapplies it on load.
            if (CustomBackgroundSetted)
            {
                cell.Background = (StdBrush) Background;
            }

            return cell;
        }

        /// <summary>
        /// 获取扩展属性的存储数据
        /// </summary>
        /// <param name="saveInfo"></param>
        /// <returns></returns>
        private void GetExtensionSaveInfo(CellSaveInfo saveInfo)
        {
            // Creates the list when it is null so both extensions can be appended.
            saveInfo.Extensions ??= new List<Sytazo.Storage.SaveInfo>();

            var tableCellBoundsSaveInfo = TableCellBorderStyle?.ToSaveInfo();
            // Table Cell Bounds 的存储
            // 边界线样式的存储
            if (tableCellBoundsSaveInfo != null)
            {
                saveInfo.Extensions.Add(tableCellBoundsSaveInfo);
            }

            // Omits the margin when it equals the default of 12 on every side; any other margin,
            // such as 8 from a padding of 16, is stored.
            if (DefaultTextMargin.Equals(TextEditor.Margin))
            {
                return;
            }
            // 文字编辑区的边距信息
            var  textMarginInfo = new TableCellTextMarginExtensionSaveInfo()
            {
                TextMargin = (Sytazo.Storage.Standard.Thickness)TextEditor.Margin
            };
            saveInfo.Extensions.Add(textMarginInfo);
        }
        
        

        /// <summary>
        /// 设置 cell 的存储数据
        /// </summary>
        /// <param name="saveInfo"></param>
        /// <param name="tableSkin"></param>
        /// <returns></returns>
        public void SetCellSaveInfo(CellSaveInfo saveInfo, TableSkin tableSkin)
        {
            try
            {
                // Suppresses border refresh events while the border style is restored. The finally
                // block resets the flag even if parsing throws; the exception is logged and
                // swallowed, and fields assigned before it keep their new values.
                _isLoading = true;
                RowSpan = saveInfo.RowSpan;
                ColumnSpan = saveInfo.ColumnSpan;
                HorizonMerged = saveInfo.HMerged;
                VerticalMerged = saveInfo.VMerged;

                CellEditor.SetRichText(saveInfo.Text.RichText, true);
                // Only a true flag is applied; a false flag leaves the current value.
                if (saveInfo.IsErasable) IsErasable = saveInfo.IsErasable;
                if (saveInfo.Background != null)
                {
                    SetDiffBackground((Brush) saveInfo.Background);
                }


                // Aligns the editor's layout alignment with its own text vertical alignment.
                SetVerticalAlignment(CellEditor.TextVerticalAlignment);


                // A null remark leaves remark state untouched.
                SetRemarkSaveInfo(saveInfo.Remark);

                SetExtensionSaveInfo(saveInfo, tableSkin);
            }
            catch (Exception e)
            {
                Sytazo.IO.Log.Error("CellSaveInfo Parse Error", e);
            }
            finally
            {
                _isLoading = false;
            }
        }
        
        
        /// <summary>
        /// 设置扩展属性的数据
        /// </summary>
        /// <param name="saveInfo"></param>
        /// <param name="tableSkin"></param>
        private void SetExtensionSaveInfo(CellSaveInfo saveInfo, TableSkin tableSkin)
        {
            // Table Cell Bounds 的恢复
            var borderStyleInfo = saveInfo.Extensions?.OfType<TableCellBoundsOutlineExtensionSaveInfo>().FirstOrDefault();
            // Uses the first extension of each type and ignores any later ones.
            if (borderStyleInfo != null)
            {
                TableCellBorderStyle = borderStyleInfo.ToTableCellBorderStyle(tableSkin);
            }

            var textMarginInfo = saveInfo.Extensions?.OfType<TableCellTextMarginExtensionSaveInfo>().FirstOrDefault();
            if (textMarginInfo != null)
            {
                TextEditor.Margin = (Thickness) textMarginInfo.TextMargin;
            }
        }


        #endregion

        /// <summary>
        /// Ignored for erasable cells or when already editing; otherwise enables editing, focuses
        /// the text area and raises EditCellText.
        /// </summary>
        public void EditText()
        {
            if (IsErasable || CellEditor.IsEditable)
                return;
            CellEditor.IsEditable = true;
            CellEditor.TextArea.Focus();
            RaiseEvent(new RoutedEventArgs(EditCellTextEvent, this));
        }

        public void SetVerticalAlignment(VerticalAlignment alignment)
        {
            CellEditor.VerticalAlignment = alignment;
            if (CellEditor.TextVerticalAlignment != alignment)
            {
                CellEditor.TextVerticalAlignment = alignment;
            }
        }

        /// <summary>
        /// Handles clicks on both buttons and acts only in display mode. The point comes from the
        /// stylus when one is active, otherwise from the mouse, relative to the text area.
        /// </summary>
        private void CoverButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsDisplaying)
                return;
            var position = Stylus.CurrentStylusDevice == null
                ? Mouse.GetPosition(CellEditor.TextArea)
                : Stylus.CurrentStylusDevice.GetPosition(CellEditor.TextArea);
            RaiseEvent(new CellRoutedEventArgs(CellClickedEvent, this) {ClickPoint = position});
        }


        /// <summary>
        /// Decides whether Select enters editing or raises CellSelected; SetSelectedCoverVisibility
        /// resets it.
        /// </summary>
        private bool singleSelected;

        public bool SingleSelected
        {
            get => singleSelected;
            set => singleSelected = value;
        }

        /// <summary>
        /// capture means a mouse press was accepted, and captured means an edge drag moved with the
        /// button held. startPoint is in cell coordinates, while startScreenPoint is used for the
        /// click distance check. capturedPosition is the edge that was pressed.
        /// </summary>
        private bool capture;
        private bool captured;
        private Point startPoint;

        private Point startScreenPoint;
        private CellPosition capturedPosition;

        /// <summary>
        /// Every accepted press sets capture so mouse-up can detect a click. Only edge presses are
        /// marked handled, capture the mouse and set TableService.SplitAdjusting.
        /// </summary>
        private void TableCell_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (IsDisplaying||(!isElementSelected&&isInSlide)) 
                return;
            capture = true;
            startPoint = e.GetPosition(this);
            startScreenPoint = PointToScreen(startPoint);
            capturedPosition = GetPositionFromPoint(startPoint);
            if (capturedPosition == CellPosition.None)
                return;
            e.Handled = true;

            Mouse.Capture(this);
            
            TableService.SplitAdjusting = true;
        }

        /// <summary>
        /// Without a press, the handler only updates the hover cursor. During an edge press with
        /// the left button down, it raises ContentSizeChanging with the distance from startPoint.
        /// </summary>
        private void TableCell_OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (IsDisplaying||(!isElementSelected&&isInSlide)) 
                return;
            var point = e.GetPosition(this);
            var position = GetPositionFromPoint(point);

            if(capture==false)
            {
                SetCursorFromPosition(position);
                return;
            }
        
            if (Mouse.LeftButton != MouseButtonState.Pressed ||capturedPosition == CellPosition.None)
                return;
            // 防止向后传递事件引起表格高度刷新影响此刻高度
            e.Handled = true;
            captured = true;
            var args = CreateArgsByPoint(point);

            RaiseEvent(args);
        }

        /// <summary>
        /// An edge release raises ContentSizeChanged, with distance data only if CanChanged, and
        /// releases mouse capture. An interior release counts as a click when the screen movement
        /// is under 3 units and IsEditable is set; for example, a movement of (2,2) has length 2.83
        /// and selects.
        /// </summary>
        private void TableCell_OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!capture || IsDisplaying||(!isElementSelected&&isInSlide)) 
                return;
            TableService.SplitAdjusting = false;
            var point = e.GetPosition(this);
            if (capturedPosition != CellPosition.None)
            {
                var args = CanChanged(point) ? CreateArgsByPoint(point, true) : new ContentSizeChangedRoutedEventArgs(ContentSizeChangedEvent, this);
                RaiseEvent(args);
                Mouse.Capture(null);
                e.Handled = true;
            }
            else if (!captured)
            {
                if ((startScreenPoint - PointToScreen(point)).Length < 3 && IsEditable)
                {
                   Select(e);
                }
            }


            // Resets the press state so the next press starts fresh.
            capture = false;
            captured = false;
            capturedPosition = CellPosition.None;
        }

        /// <summary>
        /// A click on an already single-selected cell enters editing and puts the caret at the
        /// click point; otherwise the cell takes keyboard focus and raises CellSelected.
        /// </summary>
        public void Select(MouseButtonEventArgs e)
        {
            if (SingleSelected)
            {
                EditText();
                CellEditor.SetCaretOffsetToPosition(e.GetPosition(CellEditor));
            }
            else
            {
                GetFocus();
                RaiseEvent(new RoutedEventArgs(CellSelectedEvent, this));
            }
        }

        public void GetFocus()
        {
            Keyboard.Focus(this);
        }

        /// <summary>
        /// A left or right drag with no X movement, or a top or bottom drag with no Y movement,
        /// within a tolerance of 0.00001, is not a change. Movement on the other axis is ignored.
        /// </summary>
        private bool CanChanged(Point point)
        {
            if ((capturedPosition == CellPosition.Left || capturedPosition == CellPosition.Right) &&
                Nearly.Equals(Math.Abs(point.X - startPoint.X), 0, 0.00001))
                return false;
            if ((capturedPosition == CellPosition.Top || capturedPosition == CellPosition.Bottom) &&
                Nearly.Equals(Math.Abs(point.Y - startPoint.Y), 0, 0.00001))
                return false;
            return capturedPosition != CellPosition.None;
        }

        private void SetCursorFromPosition(CellPosition position)
        {
            if (position == CellPosition.Left || position == CellPosition.Right)
            {
                Cursor = TableService.HDragCursor;
            }
            else if (position == CellPosition.Top || position == CellPosition.Bottom)
            {
                Cursor = TableService.VDragCursor;
            }
            else
            {
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Converts the pressed edge into a boundary index plus distance. For Column 2 and
        /// ColumnSpan 3, the left edge gives index 1 and the right edge gives index 4; Top and
        /// Bottom use Row and RowSpan the same way.
        /// </summary>
        private ContentSizeChangedRoutedEventArgs CreateArgsByPoint(Point point, bool isChanged = false)
        {
            var args = new ContentSizeChangedRoutedEventArgs(isChanged ? ContentSizeChangedEvent : ContentSizeChangingEvent, this);
            var distance = point - startPoint;

            if (capturedPosition == CellPosition.Left)
            {
                args.ColumnData = (Column - 1, distance.X);
            }
            else if (capturedPosition == CellPosition.Right)
            {
                args.ColumnData = (Column + ColumnSpan - 1, distance.X);
            }
            else if (capturedPosition == CellPosition.Top)
            {
                args.RowData = (Row - 1, distance.Y);
            }
            else if (capturedPosition == CellPosition.Bottom)
            {
                args.RowData = (Row + RowSpan - 1, distance.Y);
            }

            return args;
        }
        
        /// <summary>
        /// Top and Bottom are checked after Left and Right and overwrite them, so corners resolve
        /// to Top or Bottom. With SplitThickness 3 in a 100×50 cell, (2,2) is Top, (98,25) is Right
        /// and (50,25) is None.
        /// </summary>
        private CellPosition GetPositionFromPoint(Point p)
        {
            var position = CellPosition.None;
            if (p.X <= SplitThickness * 2)
            {
                position = CellPosition.Left;
            }
            else if (p.X >= (Width - SplitThickness * 2))
            {
                position = CellPosition.Right;
            }

            if (p.Y <= SplitThickness * 2)
            {
                position = CellPosition.Top;
            }
            else if (p.Y >= Height - SplitThickness * 2)
            {
                position = CellPosition.Bottom;
            }

            return position;
        }
        private void TableCell_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            //按向左
            if (e.Key == Key.Left)
            {
                ChangeToLeft(e);
                return;
            }

            //按向右
            if (e.Key == Key.Right)
            {
                ChangeToRight(e);
                return;
            }

            //按向上
            if (e.Key == Key.Up)
            {
                ChangeToUp(e);
                return;
            }

            //按向下
            if (e.Key == Key.Down)
            {
                ChangeToDown(e);
                return;
            }

            //如果是删除键 或退格键
            if ((e.Key == Key.Delete || e.Key == Key.Back) && !CellEditor.IsEditable)
            {
                // Marked handled so the key does not reach the read-only editor.
                e.Handled = true;

                RaiseEvent(new RoutedEventArgs(DeleteCellContentEvent));
                return;
            }

            //如果是tab键
            if (e.Key == Key.Tab)
            {
                // Tab always moves selection to the right and never reaches the editor.
                e.Handled = true;

                RaiseEvent(new SelectionChangedRoutedEventArgs(CellSelectionChangedEvent, this)
                {
                    Position = CellPosition.Right
                });
                return;
            }

            // Outside a slide, Enter leaves edit mode instead of inserting a line break.
            if (e.Key == Key.Enter && !IsInSlide)
            {
                e.Handled = true;
                CellEditor.IsEditable = false;
                return;
            }

            // Ctrl combinations are excluded so shortcuts do not start editing, and erasable cells
            // never start editing. An IME key is swallowed and remembered so that key-up can
            // replay it into the now-editable editor.
            if (Framework.Controls.Texts.ValidKeys.Contains(e.Key) && !CellEditor.IsEditable &&
                Keyboard.Modifiers != ModifierKeys.Control)
            {
                if (IsErasable) return;
                CellEditor.IsEditable = true;
                CellEditor.SelectAll();
                CellEditor.SetCaretOffsetToDocumentEnd();

                if (e.Key == Key.ImeProcessed)
                {
                    imeProcessedKey = true;
                    e.Handled = true;
                }

                RaiseEvent(new RoutedEventArgs(EditCellTextEvent, this));
            }
        }

        private bool imeProcessedKey;

        /// <summary>
        /// Replays a swallowed IME key as a simulated key press once, then clears the flag.
        /// </summary>
        private void TableCell_OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (imeProcessedKey)
            {
                imeProcessedKey = false;
                Framework.Input.SimulatedKeyboard.KeyDown(e.Key);
                Framework.Input.SimulatedKeyboard.KeyUp(e.Key);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Leaves the cell only when the caret is at the document start or the editor is not
        /// editing; otherwise the key moves the caret.
        /// </summary>
        private void ChangeToLeft(KeyEventArgs e)
        {
            var position = CellEditor.LegacyApi.GetSpecialCaretPositionByCaretOffset();
            //证明光标是在第一行且在头部,或者光标只读
            if (position.HasFlag(SpecialCaretPosition.DocumentStart) || !CellEditor.IsEditable)
            {
                e.Handled = true;
                RaiseEvent(new SelectionChangedRoutedEventArgs(CellSelectionChangedEvent, this)
                {
                    Position = CellPosition.Left
                });
            }
        }

        /// <summary>
        /// Leaves the cell only when the caret is at the document end or the editor is not editing.
        /// </summary>
        private void ChangeToRight(KeyEventArgs e)
        {
            var position = CellEditor.LegacyApi.GetSpecialCaretPositionByCaretOffset();
            //证明光标是在末尾行在最末尾,或者光标只读
            if (position.HasFlag(SpecialCaretPosition.DocumentEnd) || !CellEditor.IsEditable)
            {
                e.Handled = true;

                RaiseEvent(new SelectionChangedRoutedEventArgs(CellSelectionChangedEvent, this)
                {
                    Position = CellPosition.Right
                });
            }
        }

        /// <summary>
        /// Leaves the cell when the caret is at the document start or on the top line, or the
        /// editor is not editing.
        /// </summary>
        private void ChangeToUp(KeyEventArgs e)
        {
            var position = CellEditor.LegacyApi.GetSpecialCaretPositionByCaretOffset();
            //证明光标是在第一行,或者光标只读
            if (position.HasFlag(SpecialCaretPosition.DocumentStart) ||
                position.HasFlag(SpecialCaretPosition.DocumentTop) ||
                !CellEditor.IsEditable)
            {
                e.Handled = true;
                RaiseEvent(new SelectionChangedRoutedEventArgs(CellSelectionChangedEvent, this)
                {
                    Position = CellPosition.Top
                });
            }
        }

        /// <summary>
        /// Leaves the cell when the caret is on the bottom line or at the document end, or the
        /// editor is not editing.
        /// </summary>
        private void ChangeToDown(KeyEventArgs e)
        {
            var position = CellEditor.LegacyApi.GetSpecialCaretPositionByCaretOffset();
            //证明光标是在最下一行,或者光标只读
            if (position.HasFlag(SpecialCaretPosition.DocumentBottom) ||
                position.HasFlag(SpecialCaretPosition.DocumentEnd) ||
                !CellEditor.IsEditable)
            {
                e.Handled = true;
                RaiseEvent(new SelectionChangedRoutedEventArgs(CellSelectionChangedEvent, this)
                {
                    Position = CellPosition.Bottom
                });
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Fills one unit beyond Width and Height; with no layout clip this overlaps
            // neighbouring cells.
            drawingContext.DrawRectangle(Background, null, new Rect(new Size(Width+1,Height+1)));
        }

        /// <summary>
        /// 禁用单元格控件样式定义（无裁剪）
        /// 以允许为最后一列/行添加边界线
        /// </summary>
        /// <param name="layoutSlotSize"></param>
        /// <returns></returns>
        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            return null;
        }

        /// <summary>
        /// The result is padding plus the minimum document width plus a visible remark's width, for
        /// example 24 + 80 + 32 = 136.
        /// </summary>
        public double CalculateCellRealWidth()
        {
            // Cell内部所有 除 textMargin 之外所有元素的宽度
            var h = HorizontalPadding;
            // 当前参数支持，在CellContent无其他元素时 获取宽度
            var editWidth = TextEditor.CalcDocumentMinWidth();

            h += editWidth;

            if (HasRemark)
            {
                h += GetRemarkWidth();
            }

            return h;
        }
        
        #region UIComponent

        /// <summary>
        /// CLR event wrappers over the routed events, so handlers can be attached directly to the
        /// cell.
        /// </summary>
        public event RoutedEventHandler CellSelected
        {
            add => AddHandler(CellSelectedEvent, value);
            remove => RemoveHandler(CellSelectedEvent, value);
        }
        public event EventHandler<CellRoutedEventArgs> CellClicked
        {
            add => AddHandler(CellClickedEvent, value);
            remove => RemoveHandler(CellClickedEvent, value);
        }
        public event EventHandler<SelectionChangedRoutedEventArgs> CellSelectionChanged
        {
            add => AddHandler(CellSelectionChangedEvent, value);
            remove => RemoveHandler(CellSelectionChangedEvent, value);
        }
        
        public event EventHandler<ContentSizeChangedRoutedEventArgs> ContentSizeChanging
        {
            add => AddHandler(ContentSizeChangingEvent, value);
            remove => RemoveHandler(ContentSizeChangingEvent, value);
        }
        
        public event EventHandler<ContentSizeChangedRoutedEventArgs> ContentSizeChanged
        {
            add => AddHandler(ContentSizeChangedEvent, value);
            remove => RemoveHandler(ContentSizeChangedEvent, value);
        }
        
        public event EventHandler<ContentChangedRoutedEventArgs> ContentChanged
        {
            add => AddHandler(ContentChangedEvent, value);
            remove => RemoveHandler(ContentChangedEvent, value);
        }
        
        public event RoutedEventHandler EditCellText
        {
            add => AddHandler(EditCellTextEvent, value);
            remove => RemoveHandler(EditCellTextEvent, value);
        }

        /// <summary>
        /// 按下删除键
        /// </summary>
        public event RoutedEventHandler DeleteCellContent
        {
            add => AddHandler(DeleteCellContentEvent, value);
            remove => RemoveHandler(DeleteCellContentEvent, value);
        }

        public event RoutedEventHandler EndEdit
        {
            add => AddHandler(EndEditEvent, value);
            remove => RemoveHandler(EndEditEvent, value);
        }

        #endregion

    }

}
