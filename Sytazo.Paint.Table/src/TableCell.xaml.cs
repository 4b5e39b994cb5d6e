/*
 * Builds the cell's visual tree in code: a clipping two-column grid with the editor in the star
 * column and, spanning both columns, a display button, a cover button bound to the cell's Height
 * and a translucent rectangle filled with CoverFill. It also hooks the preview input handlers and
 * stores the cover storyboard that SetErasable animates.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Sytazo.Paint.Framework.Controls;
using Sytazo.Paint.Framework.Controls.Texts;
using Sytazo.Paint.Remark;
using Sytazo.Windows.TextEditorPlus.Api;
using TextEditor = Sytazo.Windows.TextEditorPlus.TextEditor;

namespace Sytazo.Paint.Table
{
    /// <summary>
    ///     表格单元格
    /// </summary>
    public partial class TableCell 
    {
        [MemberNotNull(nameof(CellEditor), nameof(CellContainer), nameof(DisplayActionButton), nameof(CoverButton), nameof(SelectedCover))]
        private void InitializeComponent()
        {
            // 设置控件默认的 Property
            Background = Brushes.Transparent;
            MinWidth = 20;
            MinHeight = 20;
            PreviewKeyDown += TableCell_OnPreviewKeyDown;
            PreviewKeyUp += TableCell_OnPreviewKeyUp;
            PreviewMouseLeftButtonDown += TableCell_OnPreviewMouseDown;
            PreviewMouseMove += TableCell_OnPreviewMouseMove;
            PreviewMouseLeftButtonUp += TableCell_OnPreviewMouseUp;
            FocusVisualStyle = null;
            Focusable = true;
            // 设置控件的 Name
            SetValue(NameProperty, "TheCell");
            
            // 初始化 SetCoverStoryboard
            var setCoverStoryboard = new Storyboard() {FillBehavior = FillBehavior.Stop};

            var thicknessAnimation = new ThicknessAnimation()
            {
                Duration = new Duration(System.TimeSpan.FromSeconds(0.25)),
                EasingFunction = new BackEase()
                {
                    EasingMode = EasingMode.EaseOut,
                    Amplitude = 0.3
                }
            };
            Storyboard.SetTargetProperty(thicknessAnimation, new PropertyPath("Margin"));
            
            setCoverStoryboard.Children.Add(thicknessAnimation);

            Resources.Add("SetCoverStoryboard", setCoverStoryboard);
            // 初始化 Grid
            CellContainer = new Grid
            {
                ClipToBounds = true,
                ColumnDefinitions =
                {
                    new ColumnDefinition() {Width = System.Windows.GridLength.Auto},
                    new ColumnDefinition()
                        {Width = new GridLength(1, GridUnitType.Star)}
                }
            };

            // 初始化 TextEditor
            CellEditor = new PaintTextEditor()
            {
                IsEditable = false,
                FontName = new FontName("微软雅黑"),
                FocusVisualStyle = null,
                IsExtCharEditSupported = true
            };


            // 初始化 DisplayActionButton
            DisplayActionButton = new InteractiveButton()
            {
                Visibility = Visibility.Collapsed,
                Background = Brushes.Transparent,
            };
            DisplayActionButton.Click += CoverButton_OnClick;
            // 初始化 CoverButton
            CoverButton = new InteractiveButton()
            {
                Background = Brushes.Transparent,
                VerticalAlignment = VerticalAlignment.Top,
                Visibility = Visibility.Collapsed
            };
            CoverButton.Click += CoverButton_OnClick;
            CoverButton.SetBinding(HeightProperty, new Binding() {Path = new PropertyPath("Height"), Source = this});

            // 初始化 SelectedCover
            SelectedCover = new Rectangle()
            {
                Opacity = 0.2,
                Visibility = Visibility.Collapsed,
            };
            SelectedCover.SetBinding(Shape.FillProperty, new Binding() {Path = new PropertyPath("CoverFill"),Source = this});
            
            // 初始化 setCoverStoryboard
            Storyboard.SetTarget(thicknessAnimation, CoverButton);
            
            
            // 初始化 Content
            AddChild(CellContainer);
            
            // 初始化 ChildContainer
            CellContainer.Children.Add(CellEditor);
            CellContainer.Children.Add(DisplayActionButton);
            CellContainer.Children.Add(CoverButton);
            CellContainer.Children.Add(SelectedCover);
            
            // 初始化 布局和 ColumnDefinition
            Grid.SetColumn(CellEditor, 1);
            Grid.SetColumn(DisplayActionButton, 0);
            Grid.SetColumnSpan(DisplayActionButton, 2);
            Grid.SetColumn(CoverButton, 0);
            Grid.SetColumnSpan(CoverButton, 2);
            Grid.SetColumn(SelectedCover, 0);
            Grid.SetColumnSpan(SelectedCover, 2);



        }


        internal Grid CellContainer { get; private set; }

        internal PaintTextEditor CellEditor { get; private set; }

        internal InteractiveButton DisplayActionButton { get; private set; }

        /// <summary>
        /// Stays null until InitialRemarkControl runs; remark members check for null before using
        /// it.
        /// </summary>
        internal RemarkControl RemarkController { get; private set; }

        internal InteractiveButton CoverButton { get; private set; }

        internal Rectangle SelectedCover { get; private set; }
    }
}
