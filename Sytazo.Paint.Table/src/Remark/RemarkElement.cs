/*
 * A fixed-width bordered panel for a remark, with a bold trimmed title over a wrapping multi-line
 * text box. It is placed by its top-left margin, and whether it is shown is simply its Visibility.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Sytazo.Paint.Remark
{
    /// <summary>
    /// 页面上显示的备注内容：标题（所在单元格的文字）与可编辑的正文。
    /// </summary>
    public class RemarkElement : Border
    {
        private readonly TextBlock _title = new() { FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 4), TextTrimming = TextTrimming.CharacterEllipsis };
        /// <summary>
        /// The body text box starts read-only; IsContentEditable switches it.
        /// </summary>
        private readonly TextBox _content = new() { AcceptsReturn = true, TextWrapping = TextWrapping.Wrap, MinHeight = 60, IsReadOnly = true };

        public RemarkElement()
        {
            // The "N" format gives 32 hex digits without hyphens. SetElementSaveInfo may later
            // overwrite this Id.
            Id = Guid.NewGuid().ToString("N");
            Width = 240;
            // Left and top alignment make MoveTo's margin act as an absolute offset from the
            // parent's top-left corner.
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
            Background = new SolidColorBrush(Color.FromRgb(0xff, 0xf8, 0xd6));
            BorderBrush = new SolidColorBrush(Color.FromRgb(0xe0, 0xc8, 0x6a));
            BorderThickness = new Thickness(1);
            Padding = new Thickness(8);
            Child = new StackPanel { Children = { _title, _content } };
        }

        public string Id { get; set; }

        public string Title
        {
            get => _title.Text;
            set => _title.Text = value;
        }

        public string Content
        {
            get => _content.Text;
            // Null is stored as empty, so Content never returns null.
            set => _content.Text = value ?? string.Empty;
        }

        public bool IsContentEditable
        {
            get => !_content.IsReadOnly;
            set => _content.IsReadOnly = !value;
        }

        /// <summary>
        /// 备注内容是否展开
        /// </summary>
        public bool IsShowed
        {
            // Both Hidden and Collapsed read as false here.
            get => Visibility == Visibility.Visible;
            set => Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// 把备注内容放到页面上的指定位置
        /// </summary>
        public void MoveTo(Point point) => Margin = new Thickness(point.X, point.Y, 0, 0);

        /// <summary>
        /// 展开备注并选中正文以便输入
        /// </summary>
        public void ShowAndSelect()
        {
            // Expanding happens first so the text box is visible when it takes focus and selects
            // all its text.
            IsShowed = true;
            _content.Focus();
            _content.SelectAll();
        }
    }
}
