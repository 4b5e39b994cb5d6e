/*
 * Defines one selectable choice for the selection dialog: display text, optional detail, a
 * caller-chosen index and a selected flag. Only IsSelected raises PropertyChanged, so a bound view
 * updates when the selection flag changes but not when Content, Detail or SelectionIndex are
 * reassigned. The shorter constructors chain down to the three-argument one and pass an empty
 * detail.
 */
using Sytazo.Diagnostics.Annotations;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Sytazo.DordaVan.Controls
{
    /// <summary> 自定义对话框选项类：此类用在 SelectionNotificationContent 上。 </summary>
    public class NotificationOption : INotifyPropertyChanged
    {
        #region 属性

        ///<summary> 选项的值 </summary>
        public string Content { get; set; }

        /// <summary> 选项的详细描述。 </summary>
        public string Detail { get; set; }

        ///<summary> 选项的索引：给上层页面标记具体判断数据 </summary>
        public int SelectionIndex { get; set; }

        /// <summary>
        /// Backing field; it stays false unless a constructor taking isSelected or the setter
        /// changes it.
        /// </summary>
        private bool _isSelected;

        /// <summary> 选项是否被选择 </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                // Raised on every set, even when the value is unchanged; CallerMemberName fills in
                // "IsSelected" as the property name.
                OnPropertyChanged();
            }
        }


        #endregion

        #region 初始化

        /// <summary> 通知弹窗中的一个选项 </summary>
        /// <param name="content">选项的值</param>
        /// <param name="selectionIndex">选项的索引：给上层页面标记具体判断数据</param>
        public NotificationOption(string content, int selectionIndex)
            : this(content, string.Empty, selectionIndex)
        {
        }

        /// <summary> 通知弹窗中的一个选项 </summary>
        /// <param name="content">选项的值</param>
        /// <param name="selectionIndex">选项的索引：给上层页面标记具体判断数据</param>
        /// <param name="isSelected">选项是否被选择</param>
        public NotificationOption(string content, int selectionIndex, bool isSelected)
            : this(content, string.Empty, selectionIndex, isSelected)
        {
        }

        /// <summary> 通知弹窗中的一个选项 </summary>
        /// <param name="content">选项的值</param>
        /// <param name="selectionIndex">选项的索引：给上层页面标记具体判断数据</param>
        /// <param name="detail">选项的详细描述。</param>
        public NotificationOption(string content, string detail, int selectionIndex)
        {
            // Assigns directly, so the selected flag keeps its default false here and no change
            // notification is raised.
            Content        = content;
            Detail         = detail;
            SelectionIndex = selectionIndex;
        }

        /// <summary> 通知弹窗中的一个选项 </summary>
        /// <param name="content">选项的值</param>
        /// <param name="selectionIndex">选项的索引：给上层页面标记具体判断数据</param>
        /// <param name="detail">选项的详细描述。</param>
        /// <param name="isSelected">选项是否被选择</param>
        public NotificationOption(string content, string detail, int selectionIndex, bool isSelected)
            : this(content, detail, selectionIndex)
        {
            // Goes through the property setter, so PropertyChanged is raised, though inside the
            // constructor no handler can be attached yet.
            IsSelected = isSelected;
        }

        #endregion

        #region INotifyPropertyChanged

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null-conditional call skips raising when there are no subscribers.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            // Joins with no separator: content "Yes" and detail "(default)" give "Yes(default)"; a
            // null part is treated as an empty string.
            return Content + Detail;
        }
        #endregion
    }
}
