/*
 * Shows a message with a list of options and tracks which option the user picked. The constructor
 * validates the options, makes sure one is selected, wraps them in an observable collection and
 * binds it to the list box. List box selection then sets IsSelected on the chosen option, and
 * SelectionIndex and SelectionOption read back the first selected option in list order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;

namespace Sytazo.DordaVan.Controls
{
    /// <summary> 自定义对话框：选择式 UserControls </summary>
    public partial class SelectionNotificationContent : UserControl
    {
        #region Public

        ///<summary> 用户选择的索引值 </summary>
        public int SelectionIndex => Options.First(op => op.IsSelected).SelectionIndex;

        ///<summary> 用户选择的选项</summary>
        public NotificationOption SelectionOption => Options.First(op => op.IsSelected);

        ///<summary> 选项集合 </summary>
        public ObservableCollection<NotificationOption> Options;

        #endregion

        #region 初始化

        ///<summary> 初始化一个 选择式的通知对话框 </summary>
        ///<param name="content"> 对话框的提示内容 </param>
        /// <param name="options"> 对话框的选项内容 </param>
        public SelectionNotificationContent(string content, params NotificationOption[] options)
        {
            // An empty array would leave nothing selected, and First in SelectionIndex would
            // throw.
            if (options.Length == 0)
            {
                throw new ArgumentException("对话框的选项内容个数不能为零");
            }

            // Except compares by reference here, so each option is checked against all the others
            // for the same SelectionIndex; indices 0, 1, 1 throw, while 0, 1, 2 pass.
            if (options.Any(o => options.Except(new List<NotificationOption> { o }).Any(other => other.SelectionIndex == o.SelectionIndex)))
            {
                throw new ArgumentException("对话框选项内容中的索引标记不能有相同的值");
            }

            if (options.All(o => !o.IsSelected))
            {
                // Marks the caller's own first option, so SelectionIndex has a value before any
                // user input.
                options.First().IsSelected = true;
            }

            Options    = new ObservableCollection<NotificationOption>(options);
            // The named elements exist only after InitializeComponent, so the message text and
            // items source are set after it.
            InitializeComponent();
            MessageTextBlock.Text = content;
            OptionListBox.ItemsSource = Options;
        }

        #endregion

        #region 事件

        private void OptionListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Covers a cleared selection (null) or an item of another type.
            if (OptionListBox.SelectedItem is not NotificationOption item)
            {
                return;
            }

            item.IsSelected = true;
        }

        #endregion
    }
}
