/*
 * Header button that cycles a column's sort state on each left click, raises Sort with the new
 * state and recolours its two arrow paths to match. SetSortUiFromType also stores the state, so an
 * owner can set the display without raising Sort.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// SortController.xaml 的交互逻辑
    /// </summary>
    public partial class SortController : UserControl
    {
        public SortController()
        {
            InitializeComponent();
        }

        private SortBehaviour _behaviour = SortBehaviour.Src;
        public int Column { get; set; }

        public event EventHandler<SortEventArgs> Sort;

        protected virtual void OnSort(SortBehaviour behaviour)
        {
            this.Sort?.Invoke(this, new SortEventArgs(behaviour));
        }

        private void SortController_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Advances to the next enum value by its integer, wrapping after three, so 2 becomes
            // 0. Sort is raised before the arrows and the stored state change.
            var behaviour = (SortBehaviour) (((int) this._behaviour + 1)%3);
            this.OnSort(behaviour);
            this.SetSortUiFromType(behaviour);
        }

        public void SetSortUiFromType(SortBehaviour behaviour)
        {
            // Both arrows are reset to translucent grey first, so any behaviour other than Asc or
            // Desc leaves neither highlighted.
            this.AscPath.Fill = new SolidColorBrush(Color.FromArgb(0x4d, 0x66, 0x66, 0x66));
            this.DescPath.Fill = new SolidColorBrush(Color.FromArgb(0x4d, 0x66, 0x66, 0x66));
            switch (behaviour)
            {
                case SortBehaviour.Asc:
                    this.AscPath.Fill = new SolidColorBrush(Color.FromRgb(0x65, 0xad, 0x57));
                    break;

                case SortBehaviour.Desc:
                    this.DescPath.Fill = new SolidColorBrush(Color.FromRgb(0x65, 0xad, 0x57));
                    break;
            }

            this._behaviour = behaviour;
        }

        /// <summary>
        /// 排序后按钮淡入，提示排序已生效
        /// </summary>
        public void BeginOpacityAnimation()
        {
            // Always starts from fully transparent and replaces any running opacity animation.
            this.BeginAnimation(OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromSeconds(0.3)));
        }
    }
}
