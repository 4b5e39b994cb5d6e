/*
 * Shows a group of slide thumbnails as a stacked "ball" that opens into a horizontal row when
 * ExpandCheckBox is checked and stacks again when it is cleared. Adding or removing SlideSnap
 * items in SnapCollection inserts or removes them in ContentGrid, and the expand and collapse
 * paths animate the control width, each snap's margin and rotation, and the background images.
 * SetItemBack moves one snap to index 0 of ContentGrid, with an out-and-back margin animation when
 * the group is collapsed. The constructor subscribes to ToolContainerService.InversionChanged to
 * keep alignment in step, and UnResgitInversionEvent removes that subscription.
 */
namespace EasiNote.UI.SlideBallManagement
{
    using Sytazo.EasiNote.Foundation.Models;
    using Sytazo.EasiNote.Foundation.Services;
    using Sytazo.Windows.Environments;
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;

    /// <summary>
    ///     分组部件
    /// </summary>
    public partial class BallItem
    {
        /// <summary>
        /// Raised with this BallItem as sender and the new IsExpand value.
        /// </summary>
        internal delegate void CheckChangeEventHandle(object sender, bool isChecked);

        /// <summary>
        /// Only Add and Remove changes are mirrored into ContentGrid; Replace, Move and Reset leave
        /// its children unchanged.
        /// </summary>
        internal readonly ObservableCollection<SlideSnap> SnapCollection;
        /// <summary>
        /// Set only by the checkbox handlers before they animate; assigning it directly runs no
        /// animation and raises no event.
        /// </summary>
        public bool IsExpand;
        public string GroupID;

        /// <summary>
        /// Snap last passed to SetItemBack; the margin animation completion handlers read it, so it
        /// must stay set until the animations finish.
        /// </summary>
        private SlideSnap _slideSnap;

        // 最小化大小
        private const double SnapWidth = 120;
        /// <summary>
        /// Unscaled base size, passed through ScreenHelper.GetRelativePixel for snap size and row
        /// spacing; the out animation in RemoveStoryboard uses SnapHeight unscaled.
        /// </summary>
        private const double SnapHeight = 70;

        public BallItem()
        {
            this.InitializeComponent();

            this.SnapCollection = new ObservableCollection<SlideSnap>();
            this.SnapCollection.CollectionChanged += this.SnapCollection_CollectionChanged;
            this.ResigitEvent();
            this.IsExpand = false;
            this.AllowDrop = true;
            // The service keeps a reference to this handler, and so to this control, until
            // UnResgitInversionEvent is called.
            ServiceManager.ToolContainerService.InversionChanged += this.ToolContainerService_InversionChanged;
            // Applied once here so alignment matches the current inversion state before any
            // InversionChanged event arrives.
            this.UpdateAlign();
        }

        /// <summary>
        /// 取消注册镜像更改
        /// </summary>
        public void UnResgitInversionEvent()
        {
            ServiceManager.ToolContainerService.InversionChanged -= this.ToolContainerService_InversionChanged;
        }
        private void ToolContainerService_InversionChanged(object sender, EventArgs e)
        {
            this.UpdateAlign();
        }
        /// <summary>
        /// Inversed containers put the control on the left, others on the right.
        /// </summary>
        private void UpdateAlign()
        {
            if (ServiceManager.ToolContainerService.IsHorizontallyInversed)
            {
                this.HorizontalAlignment = HorizontalAlignment.Left;
            }
            else
            {
                this.HorizontalAlignment = HorizontalAlignment.Right;

            }
        }


        /// <summary>
        /// No backing field; the text block itself holds the name.
        /// </summary>
        public string GroupName {
            get { return this.GroupNameTextBlock.Text; }
            set { this.GroupNameTextBlock.Text = value; }
        }

        #region 事件

        internal event CheckChangeEventHandle CheckChangeEvent;

        /// <summary>
        /// The null check lets the event be raised with no subscribers without throwing.
        /// </summary>
        private void OnCheckChangeEVent(object sender, bool isChecked)
        {
            if (this.CheckChangeEvent != null)
            {
                this.CheckChangeEvent(sender, isChecked);
            }
        }

        #endregion

        #region 注册事件

        /// <summary>
        ///     组件注册事件
        /// </summary>
        private void ResigitEvent()
        {
            this.ExpandCheckBox.Checked += this.ExpandCheckBox_Checked;
            this.ExpandCheckBox.Unchecked += this.ExpandCheckBox_Unchecked;
        }

        private void ExpandCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.IsExpand = false;
            this.HideExpand();
            // IsExpand is updated before the event, so subscribers read the new state.
            this.OnCheckChangeEVent(this, this.IsExpand);
        }

        private void ExpandCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            this.IsExpand = true;
            this.ShowExpand();
            this.OnCheckChangeEVent(this, this.IsExpand);
        }

        #endregion

        #region 公开方法

        //移动Shap到主界面
        internal void SetItemBack(SlideSnap slideSnap, bool isAnimation)
        {

            UIElementCollection children = this.ContentGrid.Children;

            // Stored before branching because the animated path reaches MoveChild later from
            // RemoveAnimation_Completed.
            this._slideSnap = slideSnap;
            // The animation runs only when asked for, while collapsed and with at least two
            // children; with a single child or an expanded row the snap is moved at once.
            if (isAnimation && !this.IsExpand && children.Count > 1)
            {
                this.RemoveStoryboard();
            }
            else
            {
                this.MoveChild();
            }
        }

        #endregion

        #region 私有方法

        // 把当前的_slideSanp移动到最前面
        private void MoveChild()
        {
            UIElementCollection children = this.ContentGrid.Children;
            // A snap held by any Panel, ContentGrid included, is detached from it first, since WPF
            // rejects inserting an element that still has a visual parent.
            if (this._slideSnap.Parent != null)
            {
                var panel = this._slideSnap.Parent as Panel;
                if (panel != null)
                {
                    panel.Children.Remove(this._slideSnap);
                }
                else
                {
                    children.Remove(this._slideSnap);
                }
            }
            // Index 0 is the first child; in a Grid with equal ZIndex, children later in the
            // collection are drawn over it.
            children.Insert(0, this._slideSnap);
        }


        // 当前小图移出动画
        private void RemoveStoryboard()
        {
            if (this._slideSnap == null)
            {
                return;
            }
            // Input is blocked for the whole out-and-back sequence and turned on again by
            // AddAnimation_Completed or by the null checks in the handlers.
            this.IsHitTestVisible = false;
            // Animates from the current margin to a top margin of -70 and a bottom of 70, shifting
            // the snap up by SnapHeight over half a second.
            var snapAnimation = new ThicknessAnimation(
                    new Thickness(0, -SnapHeight, 0, SnapHeight),
                    TimeSpan.FromSeconds(0.5));

            snapAnimation.Completed += this.RemoveAnimation_Completed;
            this._slideSnap.BeginAnimation(MarginProperty, snapAnimation);
        }

        private void RemoveAnimation_Completed(object sender, EventArgs e)
        {
            // Re-enables input here so a cleared snap cannot leave the control unclickable.
            if (this._slideSnap == null)
            {
                this.IsHitTestVisible = true;
                return;
            }
            // The reordering happens while the snap is moved out, then AddStoryboard brings it
            // back to a zero margin.
            this.MoveChild();
            this.AddStoryboard();
        }

        private void AddStoryboard()
        {
            if (this._slideSnap == null)
            {
                this.IsHitTestVisible = true;
                return;
            }
            var snapAnimation = new ThicknessAnimation(
                    new Thickness(0, 0, 0, 0),
                    TimeSpan.FromSeconds(0.5));

            snapAnimation.Completed += this.AddAnimation_Completed;
            this._slideSnap.BeginAnimation(MarginProperty, snapAnimation);
        }

        private void AddAnimation_Completed(object sender, EventArgs e)
        {
            this.IsHitTestVisible = true;
        }

        //折叠展开
        private void ShowExpand()
        {

            this.BallImage.Visibility = Visibility.Hidden;
            this.BallExpandImage.Visibility = Visibility.Visible;

            // Widens the control to 600 scaled units; showExpandAnimation_Completed settles image
            // visibility when it ends.
            var widthAnimation1 = new DoubleAnimation(
                ScreenHelper.GetRelativePixel(600),
                TimeSpan.FromSeconds(0.5));
            widthAnimation1.Completed += this.showExpandAnimation_Completed;
            this.BeginAnimation(WidthProperty, widthAnimation1);



            for (int i = 0; i < this.SnapCollection.Count; i++)
            {
                // Lays the snaps out in a row spaced SnapWidth plus 10: index 2 gets a left margin
                // of GetRelativePixel(260).
                var anime = new ThicknessAnimation(
                new Thickness(ScreenHelper.GetRelativePixel((SnapWidth + 10) * i), 0, 0, 0),
                TimeSpan.FromSeconds(0.5));
                this.SnapCollection[i].BeginAnimation(MarginProperty, anime);
                // Rotation is cleared so the row lines up straight.
                this.SetRotateTransform(this.SnapCollection[i], 0);
            }

            // Insets the scroll viewer 50 scaled units on each side while expanded; HideExpand
            // animates it back to zero.
            var anime0 = new ThicknessAnimation(
                new Thickness(ScreenHelper.GetRelativePixel(50), 0, ScreenHelper.GetRelativePixel(50), 0),
                TimeSpan.FromSeconds(0.5));
            this.SnapScrollViewer.BeginAnimation(MarginProperty, anime0);


            // 容器变大
            var anime1 = new DoubleAnimation(
            ScreenHelper.GetRelativePixel(410),
                TimeSpan.FromSeconds(0.5));
            this.BallExpandImage.BeginAnimation(WidthProperty, anime1);
            this.BallExpandImage_L.Visibility = Visibility.Visible;
            this.BallExpandImage.Visibility = Visibility.Visible;
            this.BallExpandImage_R.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shared by the expand and collapse width animations; it reads the checkbox rather than
        /// which animation ended, so after quick toggling visibility follows the current check
        /// state.
        /// </summary>
        private void showExpandAnimation_Completed(object sender, EventArgs e)
        {
            if (this.ExpandCheckBox.IsChecked == true)
            {
                this.BallImage.Visibility = Visibility.Hidden;
                this.BallExpandImage_L.Visibility = Visibility.Visible;
                this.BallExpandImage.Visibility = Visibility.Visible;
                this.BallExpandImage_R.Visibility = Visibility.Visible;
            }
            else
            {
                this.BallImage.Visibility = Visibility.Visible;
                this.BallExpandImage_L.Visibility = Visibility.Hidden;
                this.BallExpandImage.Visibility = Visibility.Hidden;
                this.BallExpandImage_R.Visibility = Visibility.Hidden;
            }
        }

        //折叠缩小
        private void HideExpand()
        {
            // Shrinks the control to 190 scaled units; visibility is switched in
            // showExpandAnimation_Completed once this finishes.
            var widthAnimation = new DoubleAnimation(
                ScreenHelper.GetRelativePixel(190),
                TimeSpan.FromSeconds(0.5));
            widthAnimation.Completed += this.showExpandAnimation_Completed;
            this.BeginAnimation(WidthProperty, widthAnimation);

            for (int i = 0; i < this.SnapCollection.Count; i++)
            {
                // Zero margins stack every snap at the same spot, and SetRotateTransform fans them
                // by collection index.
                var anime = new ThicknessAnimation(
                new Thickness(0),
                TimeSpan.FromSeconds(0.5));
                this.SnapCollection[i].BeginAnimation(MarginProperty, anime);
                this.SetRotateTransform(this.SnapCollection[i], i);
            }

            var anime0 = new ThicknessAnimation(
                new Thickness(0),
                TimeSpan.FromSeconds(0.5));
            this.SnapScrollViewer.BeginAnimation(MarginProperty, anime0);

            // 容器缩小
            var anime1 = new DoubleAnimation(
                ScreenHelper.GetRelativePixel(0),
                TimeSpan.FromSeconds(0.5));
            this.BallExpandImage.BeginAnimation(WidthProperty, anime1);
        }

        private void SetRotateTransform(FrameworkElement element, int index)
        {
            // Angle is (3·index mod 20) with the sign alternating by index: 0 gives 0°, 1 gives
            // -3°, 2 gives 6°, 7 gives -1° because 21 mod 20 is 1.
            double angle = ((3 * index) % 20) * Math.Pow(-1, index);
            // Rotates about the centre taken from the element's set Width and Height, which
            // AddSlideSnap assigns.
            element.RenderTransform = new RotateTransform(angle, element.Width / 2, element.Height / 2);
        }

        // 添加Snap
        private void AddSlideSnap(SlideSnap slideSnap)
        {
            // A snap that already has a parent is left untouched: no sizing, insertion or
            // rotation.
            if (slideSnap.Parent != null)
                return;

            slideSnap.Width = ScreenHelper.GetRelativePixel(SnapWidth);
            slideSnap.Height = ScreenHelper.GetRelativePixel(SnapHeight);
            slideSnap.HorizontalAlignment = HorizontalAlignment.Left;
            slideSnap.VerticalAlignment = VerticalAlignment.Center;

            this.ContentGrid.Children.Insert(0, slideSnap);

            // Rotation uses the child count after insertion, so the third snap added gets index 2
            // and a 6° tilt.
            this.SetRotateTransform(slideSnap, this.ContentGrid.Children.Count - 1);
        }

        #endregion

        #region 处理虚拟化后的小球集合唯一性

        private void SnapCollection_CollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            // Items are handled as SlideSnap, so any other item type in NewItems or OldItems
            // throws an InvalidCastException in the foreach.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (SlideSnap item in e.NewItems)
                        {
                            this.AddSlideSnap(item);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        foreach (SlideSnap item in e.OldItems)
                        {
                            this.ContentGrid.Children.Remove(item);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    break;
                case NotifyCollectionChangedAction.Move:
                    break;
                case NotifyCollectionChangedAction.Reset:
                    break;
            }
        }

        #endregion

    }
}
