/*
 * Shows slide groups as expandable BallItem rows in a list. The list is rebuilt from the slide
 * service's collection whenever slides are added or removed. Press, move and release on the list
 * become one of three gestures: horizontal scrolling of an expanded group's thumbnails with
 * inertia on release, vertical scrolling of the list, or dragging a thumbnail. The mouse handlers
 * share the _drag* fields, position fields and scroll flags, which a press sets, moves read, and a
 * release or the end of the zoom clears. A drag shows a floating preview that follows the cursor
 * and then zooms to fill the screen; when the zoom ends the board jumps to that slide, the window
 * hides, and _isAnimation stops blocking mouse input.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Sytazo.EasiNote.Foundation.Services;
using Sytazo.EasiNote.Foundation.Models;
using Sytazo.EasiNote.UI.SlideBallManagement.Views;
using Sytazo.EasiNote.Utils;
using Sytazo.Paint;
using Sytazo.Windows;
using Sytazo.Windows.Environments;
using Sytazo.Windows.Trees;

namespace EasiNote.UI.SlideBallManagement
{
    /// <summary>
    /// 页面管理栏 把手页面管理 侧边页面管理
    /// </summary>
    public partial class SlideBallManager : UserControl, IDockedPanel
    {
        /// <summary>
        /// 鼠标拖动的Preview图像 以后要换成前端给的图像
        /// </summary>
        FrameworkElement _previewElement = null;

        /// <summary>
        /// Returns the cursor in physical screen pixels; it is read while the drag runs and later
        /// divided by the DPI to get window coordinates.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(out POINT lpPoint);

        /// <summary>
        /// 拖动的Preview窗口
        /// </summary>
        PreviewWindow _previewWindow = null;

        /// <summary>
        /// 下列两个值控制ScrollViewer的滚动方向
        /// </summary>
        bool _isScrollBallView = false;
        /// <summary>
        /// A press clears both flags and a move sets at most one of them per gesture; release uses
        /// them to choose between inertia, a click, or nothing.
        /// </summary>
        bool _isScrollListView = false;

        /// <summary>
        /// 用来保存鼠标点击坐标对应在ListView中的原始坐标
        /// </summary>
        Point _mouseMoveInBollListBoxPosition;

        /// <summary>
        /// 标记拖动
        /// </summary>
        SlideSnap _dragSlideItem;

        /// <summary>
        /// 记录拖动源
        /// </summary>
        BallItem _dragBallItem;

        /// <summary>
        /// 调整拖动预览框的位置 记录鼠标点下时的位置
        /// </summary>
        Point _mouseInSlideItemPosition;

        /// <summary>
        /// 保存当前鼠标绝对点击位置
        /// </summary>
        Point? _mouseInBollListBoxPosition;

        /// <summary>
        /// 此处用来判断是否拖动
        /// </summary>
        bool _isDraging;

        /// <summary>
        /// 此处控制是否有动画 非常重要 不要轻意改动
        /// </summary>
        bool _isAnimation;

        /// <summary>
        /// ppt显示预览效果时鼠标抬起添加一个定时器 延时显示页面
        /// </summary>
        DispatcherTimer _storyBoardCompletedTimer;

        /// <summary>
        /// 控制Ballitem 展开与收缩的移动距离
        /// </summary>
        double _offset;

        /// <summary>
        /// 页面球扫的SnapCollection的集合
        /// </summary>
        BallItem _snap;
        /// <summary>
        /// 绑定的分组数据
        /// </summary>
        readonly ObservableCollection<BallItem> _groupCollection;


        /// <summary>
        /// The constructor only builds the empty group list and hooks handlers; data is loaded on
        /// Show.
        /// </summary>
        public SlideBallManager()
        {
            InitializeComponent();
            // Group rows bind straight to this collection, so every Add, Remove or Clear below
            // shows in the list at once.
            _groupCollection = new ObservableCollection<BallItem>();
            // 绑定分类球数据
            BollListBox.ItemsSource = _groupCollection;

            // Preview events let the control see presses on thumbnails before child controls
            // handle them.
            RegistEvent();

            // 设置快捷键切换页面
            EventManager.RegisterClassHandler(typeof(SlideBallManager), Keyboard.PreviewKeyDownEvent,
                new KeyEventHandler((sender, args) =>
                {
                    // Next and Prior are the Page Down and Page Up keys; marking them handled
                    // keeps child controls such as the list from also acting on the same key.
                    switch (args.Key)
                    {
                        case Key.Next:
                        case Key.Right:
                        case Key.Down:
                            ServiceManager.CommandService.Execute(AppCommands.Forward);
                            args.Handled = true;
                            break;
                        case Key.Prior:
                        case Key.Left:
                        case Key.Up:
                            ServiceManager.CommandService.Execute(AppCommands.Backward);
                            args.Handled = true;
                            break;
                    }
                }), false);
        }

        private void RegistEvent()
        {
            PreviewMouseDown += SlideBallManager_PreviewMouseDown;
            PreviewMouseMove += SlideBallManager_PreviewMouseMove;
            PreviewMouseUp += SlideBallManager_PreviewMouseUp;
        }

        /// <summary>
        /// Each group's marker item (IsFakeItem) must come before that group's slides in the list,
        /// because AddGroup only files a slide into a group row that already exists; a slide whose
        /// group comes later is dropped.
        /// </summary>
        private void Update(List<SlideItem> slideCollection)
        {
            //保持原有机制先注除所有事件
            if (slideCollection == null)
            {
                return;
            }
            foreach (var groupItem in _groupCollection)
            {
                groupItem.UnResgitInversionEvent();
            }
            _groupCollection.Clear();

            // Marker items get no page number, so for [group A, slide, slide, group B, slide] the
            // slides are numbered 1, 2, 3.
            int index = 1;
            foreach (var slideItem in slideCollection)
            {
                if (!slideItem.IsFakeItem)
                {
                    slideItem.PageNumber = index++;
                }
                AddGroup(slideItem);
            }
        }

        /// <summary>
        /// 初始化加载页面 增加分类cell
        /// </summary>
        private void InitData()
        {
            Update(ServiceManager.SlideService.SlideCollection.ToList());
        }

        /// <summary>
        /// A marker item makes a new, empty group row; a real slide goes into every row whose
        /// GroupID equals its group key, and into none if no row matches yet.
        /// </summary>
        public void AddGroup(SlideItem slideItem) {
            if (slideItem.IsFakeItem)
            {
                var group = new BallItem
                {
                    GroupID = slideItem.Group.Key,
                    GroupName = slideItem.Group.Value
                    
                };
                // Each row reports its expand toggle so that the other rows can be collapsed.
                group.CheckChangeEvent += BallitemCheckChangeEvent;
                _groupCollection.Add(group);
            }
            else {
                foreach (var ball in _groupCollection)
                {
                    if (ball.GroupID == slideItem.Group.Key)
                    {
                        AddSlideItem(slideItem, ball);
                    }
                }
            }
        }
        /// <summary>
        /// Keeps at most one group expanded: checking a row unchecks every other row, while
        /// unchecking a row triggers nothing.
        /// </summary>
        private void BallitemCheckChangeEvent(object sender, bool isChecked)
        {
            BallItem curBallItem = sender as BallItem;
            if (curBallItem == null || !isChecked)
            {
                return;
            }

            foreach (var ball in _groupCollection)
            {
                if (ball == curBallItem)
                {
                    continue;
                }
                ball.ExpandCheckBox.IsChecked = false;
            }
        }
        /// <summary>
        /// When the old and new groups differ, the slide is removed from the first row of its old
        /// group and added to the first row of its new group; an old key of "Default" also matches
        /// the row "Anonymous".
        /// </summary>
        public void ModefyGroup(SlideItem slideItem) {
            var lastGroup = slideItem.LastGroup;
            var curGroup = slideItem.Group;
            if (lastGroup != curGroup)
            {
                foreach (var ball in _groupCollection)
                {
                    if (ball.GroupID == lastGroup.Key || (ball.GroupID == "Anonymous" && lastGroup.Key == "Default"))
                    {
                        DeleteSlideItem(slideItem, ball);
                        break;
                    }
                }
                foreach (var ball in _groupCollection)
                {
                    if (ball.GroupID == curGroup.Key)
                    {
                        AddSlideItem(slideItem, ball);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// A marker item removes its whole group row; a real slide is removed from every row by
        /// SlideID, looping over a copy of each row's list so removals don't break the loop.
        /// </summary>
        public void DeleteSlideItem(SlideItem slideItem) {
            if (slideItem.IsFakeItem)
            {
                DeleteGroup(slideItem.Group.Key);
            }
            else {
                foreach (var ballItem in _groupCollection)
                {
                    foreach (var snap in ballItem.SnapCollection.ToList())
                    {
                        if (snap.SlideID == slideItem.SlideId)
                        {
                            ballItem.SnapCollection.Remove(snap);
                        }
                    }
                }
            }
        }
        private void AddSlideItem(SlideItem slideItem, BallItem ballItem)
        {
            //修改那个组增加 元素的时候自动复原它的收缩状态，
            ballItem.ExpandCheckBox.IsChecked = false;
            // Each thumbnail wraps its slide as a new SlideSnap, so adding the same slide twice
            // gives two thumbnails.
            ballItem.SnapCollection.Add(new SlideSnap(slideItem));
        }

        /// <summary>
        /// Removes only the first match; the break leaves the loop right after Remove, before the
        /// enumerator moves on over the changed collection.
        /// </summary>
        private void DeleteSlideItem(SlideItem slideItem, BallItem ballItem) {
            foreach (var snap in ballItem.SnapCollection)
            {
                if (snap.SlideID == slideItem.SlideId)
                {
                    ballItem.SnapCollection.Remove(snap);
                    break;
                }
            }
        }

        /// <summary>
        /// Same pattern: the first row with this key is removed and the loop ends at once.
        /// </summary>
        private void DeleteGroup(string key) {
            foreach (var group in _groupCollection)
            {
                if (group.GroupID == key)
                {
                    _groupCollection.Remove(group);
                    break;
                }
            }
        }

        /// <summary>
        /// 放下鼠标处理
        /// </summary>
        private void SlideBallManager_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            //不是拖动事件时
            if (_dragBallItem != null&&_isScrollBallView)
            {
                // After a horizontal scroll gesture, release hands the row to the per-frame
                // handler, which keeps scrolling it by the last move's step and slows it down each
                // frame.
                _snap = _dragBallItem;
                CompositionTarget.Rendering += CompositionTarget_Rendering;
            }
          
            // A press outside any thumbnail or outside any group ends here with nothing to do.
            if (_dragBallItem == null || _dragSlideItem == null)
            {
                _dragBallItem = null;
                _dragSlideItem = null;
                return;
            }

            // During the zoom or a drag the fields are left as they are, because
            // StopPreviewWindowStoryboard still needs _dragSlideItem to choose the slide to open.
            if (_isAnimation || _isDraging)
            {
                return;
            }

            // A press and release on a thumbnail with no scroll gesture counts as a click and is
            // passed to the row with true; the drag path passes false.
            if (!_isScrollBallView && !_isScrollListView)
            {
                _dragBallItem.SetItemBack(_dragSlideItem, true);
            }

            _dragSlideItem = null;
            _dragBallItem = null;
            _mouseInBollListBoxPosition = null;
        }

        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            // Each frame keeps 97% of the step, so a 20 pixel step falls to about 1 pixel after
            // 100 frames; the handler unhooks itself only once the step is below double.Epsilon,
            // or earlier when a new press unhooks it.
            _offset *= 0.97;
            if (Math.Abs(_offset) < double.Epsilon)
            {
                CompositionTarget.Rendering -= CompositionTarget_Rendering;
            }

            // Subtracting the step scrolls against the pointer's motion, so the content follows
            // the pointer: a move of 20 to the right shows content further left.
            _snap.SnapScrollViewer.ScrollToHorizontalOffset(_snap.SnapScrollViewer.HorizontalOffset - _offset);
        }

        /// <summary>
        /// 鼠标移动相关的控制
        /// </summary>
        private void SlideBallManager_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            //不是鼠标左键按下时返回
            if (_isAnimation || e.LeftButton != MouseButtonState.Pressed || !_mouseInBollListBoxPosition.HasValue
                || _dragBallItem == null)
            {
                // Moves count only while the left button is down after a press inside a group row,
                // and only when no zoom is running.
                return;
            }

            //鼠标移动获取坐标
            Point curMousePosition = e.GetPosition(BollListBox);

            //判断是否拖动否则是滚动
            if (!_isDraging)
            {
                double xOffset = Math.Abs(curMousePosition.X - _mouseInBollListBoxPosition.Value.X);
                double yOffset = Math.Abs(curMousePosition.Y - _mouseInBollListBoxPosition.Value.Y);

                // Nothing happens until the pointer is more than three times the system drag
                // distance from the press point on either axis; with a system value of 4 that is
                // 12 pixels.
                if (xOffset <= SystemParameters.MinimumHorizontalDragDistance * 3 &&
                    yOffset <= SystemParameters.MinimumVerticalDragDistance * 3)
                {
                    return;
                }

                //判断Scrolloffset的情况进行滚动或者拖拽操作
                if (_isScrollBallView)
                {
                    // The step is measured from the previous move, not from the press, so each
                    // move scrolls only by the new distance; the last step is also kept in _offset
                    // for the inertia on release.
                    var xVelocity = curMousePosition.X - _mouseMoveInBollListBoxPosition.X;

                    //滚動的速度
                    _offset = xVelocity;

                    //移动
                    _dragBallItem.SnapScrollViewer.ScrollToHorizontalOffset(_dragBallItem.SnapScrollViewer.HorizontalOffset - xVelocity);

                    _mouseMoveInBollListBoxPosition = curMousePosition;
                }
                else if (_isScrollListView)
                {
                    // Same step rule as above, applied to the list's vertical ScrollViewer found
                    // in its template.
                    var yVelocity = curMousePosition.Y - _mouseMoveInBollListBoxPosition.Y;

                    //滚动条
                    ScrollViewer scrollViewer = GetVisualChild<ScrollViewer>(BollListBox);
                    scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - yVelocity);
                    
                    _mouseMoveInBollListBoxPosition = curMousePosition;
                }
                else
                {
                    // The first move past the threshold picks the gesture by angle. In an expanded
                    // row, motion within 30 degrees of horizontal (dy/dx below about 0.577; dx 30
                    // and dy 10 give 0.33) scrolls the thumbnails. In a collapsed row, motion
                    // steeper than 60 degrees (dy/dx above about 1.732, or dx near zero) scrolls
                    // the list. Any other angle starts a drag.
                    if (_dragBallItem.IsExpand)
                    {
                        if (Math.Abs(xOffset) >= 0.0001 && yOffset / xOffset < Math.Tan(Math.PI / 6))
                        {
                            _isScrollBallView = true;
                            // Returning here makes scrolling start on the next move; setting the
                            // last position to the press point makes that first step cover the
                            // whole distance moved since the press.
                            _mouseMoveInBollListBoxPosition = (Point)_mouseInBollListBoxPosition;
                            return;
                        }
                    }
                    else
                    {
                        if ((Math.Abs(xOffset) < 0.0001) || (Math.Abs(xOffset) >= 0.0001 && yOffset / xOffset > Math.Tan(Math.PI / 3)))
                        {
                            _isScrollListView = true;
                            _mouseMoveInBollListBoxPosition = (Point)_mouseInBollListBoxPosition;
                            return;
                        }
                    }

                    // A press on a row but not directly on a thumbnail cannot start a drag.
                    if (_dragSlideItem == null)
                    {
                        return;
                    }
                    // BeginDrag runs the whole drag synchronously, so the flag is true only while
                    // DoDragDrop runs, and it makes press, move and release ignore events raised
                    // inside it.
                    _isDraging = true;
                    BeginDrag(_dragSlideItem);
                    _isDraging = false;
                }
            }
            // Reached only once the threshold is passed; marking the move handled keeps child
            // controls from acting on it too.
            e.Handled = true;
        }

        /// <summary>
        /// 获取点下Ballitem中的指定子项
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <returns></returns>
        private T GetVisualChild<T>(DependencyObject parent) where T : Visual
        {
            // Depth-first search that returns the first descendant of type T, checking each child
            // before that child's subtree; it returns null if none is found. For the ListBox this
            // is the ScrollViewer in its template.
            T child = default(T);
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < numVisuals; i++)
            {
                var v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;

                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }

                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        /// <summary>
        /// 按下鼠标处理
        /// </summary>
        private void SlideBallManager_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // No new gesture starts while the zoom runs.
            if (_isAnimation)
            {
                return;
            }

            // The scroll mode is chosen again for every press.
            _isScrollBallView = false;
            _isScrollListView = false;

            DependencyObject visual = (DependencyObject)e.OriginalSource;

            //正在拖动时不执行任何操作
            if (_isDraging)
            {
                return;
            }

            //获取拖动源
            var ballItem = visual.FindVisualAncestor<BallItem>();

            // Presses outside any group row start no gesture.
            if (ballItem == null)
            {
                return;
            }
            _dragBallItem = ballItem;
            _mouseInBollListBoxPosition = e.GetPosition(BollListBox);
            // A new press stops any inertia still running from the last release.
            CompositionTarget.Rendering -= CompositionTarget_Rendering;
            // 获得滑动源
            var slideItem = visual as SlideSnap;

            // Only a press whose original source is the SlideSnap itself, not one of its child
            // elements, can become a thumbnail click or drag.
            if (slideItem == null)
            {
                return;
            }
            // The press point inside the thumbnail lets the drag keep the preview at the same grab
            // spot under the cursor.
            _dragSlideItem = slideItem;
            //获取鼠标在Slice内的坐标
            _mouseInSlideItemPosition = e.GetPosition(slideItem);
        }

        private void BeginDrag(SlideSnap item)
        {
            // 保存当前拖动的File
            var selectedItem = _dragSlideItem;

            // The floating preview window is shown before the drag starts so that
            // QueryContinueDrag can move it.
            CreateDragPreview(item);

            //收缩时候隐藏拖动元素
            if (!_dragBallItem.IsExpand)
            {
                // In a collapsed row the dragged thumbnail is nearly hidden while its preview
                // moves, and it returns to full opacity after the drop.
                selectedItem.Opacity = 0.01;
            }

            //设置拖动过程中光标改变
            DragDrop.AddQueryContinueDragHandler(this, SlideListBox_QueryContinueDrag);
            //设置拖动状态为Move
            var data = new DataObject();
            // The payload is only a marker string.
            data.SetData("CursorOnly", "CursorOnly");
            // Blocks until the button is released or the drag is cancelled, and calls
            // SlideListBox_QueryContinueDrag repeatedly in the meantime.
            DragDrop.DoDragDrop(this, data, DragDropEffects.Move);
            DragDrop.RemoveQueryContinueDragHandler(this, SlideListBox_QueryContinueDrag);
            selectedItem.Opacity = 1;

            // Every finished drag zooms the preview, wherever it was dropped.
            ShowSlidePreviewWindowStoryboard(_previewWindow);

            if (_dragSlideItem == null)
            {
                return;
            }
            _mouseInBollListBoxPosition = null;

            // The row is told to restore the thumbnail, with false marking the drag path rather
            // than a click.
            _dragBallItem.SetItemBack(_dragSlideItem, false);
        }

        private Window _currentPreviewWindow;
        /// <summary>
        /// Animates the preview window toward the target's top-left corner and full size over 0.3
        /// seconds, and sets _isAnimation so mouse input is ignored until
        /// StopPreviewWindowStoryboard clears it.
        /// </summary>
        private void ShowSlidePreviewWindowStoryboard(Window previewWindow)
        {
            if (previewWindow != null)
            {
                // A window sized to its content has a NaN Width or Height, which the animation
                // could not start from, so the rendered size is fixed first.
                if (double.IsNaN(previewWindow.Width))
                    previewWindow.Width = previewWindow.ActualWidth;
                if (double.IsNaN(previewWindow.Height))
                    previewWindow.Height = previewWindow.ActualHeight;
            }
            _currentPreviewWindow = previewWindow;

            Storyboard sb = new Storyboard();

            Rect bounds;
            // A maximized main window zooms over the screen it is on; otherwise the zoom covers
            // the main window's bounds.
            if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
            {
                bounds = ScreenHelper.GetScreenBoundsByWindow(Application.Current.MainWindow);
            }
            else
            {
                bounds = ScreenHelper.MainWindowBounds;
            }

            if (previewWindow == null)
            {
                return;
            }

            #region 按下鼠标预览页面动画控制
            //页面放大动画上添加定时器处理
            _storyBoardCompletedTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(0.31) };

            // The timer fires just after the 0.3 second animation as a second path to the same
            // finish step; whichever of it and Completed comes first runs
            // StopPreviewWindowStoryboard.
            _storyBoardCompletedTimer.Tick += storyBoardCompletedTimer_Tick;

            // attach
            DoubleAnimation topAni = new DoubleAnimation(bounds.Top, new Duration(TimeSpan.FromSeconds(0.3)));
            // Top and Left head for the bounds' top-left corner, so that at full size the window
            // fills the bounds: bounds top 0 gives Top 0.
            Storyboard.SetTarget(topAni, previewWindow);
            Storyboard.SetTargetProperty(topAni, new PropertyPath("Top"));

            sb.Children.Add(topAni);

            DoubleAnimation leftAni =
                new DoubleAnimation(bounds.Left, new Duration(TimeSpan.FromSeconds(0.3)));
            Storyboard.SetTarget(leftAni, previewWindow);
            Storyboard.SetTargetProperty(leftAni, new PropertyPath("Left"));

            sb.Children.Add(leftAni);

            DoubleAnimation heightAni = new DoubleAnimation(bounds.Height, new Duration(TimeSpan.FromSeconds(0.3)));
            Storyboard.SetTarget(heightAni, previewWindow);
            Storyboard.SetTargetProperty(heightAni, new PropertyPath(HeightProperty));

            sb.Children.Add(heightAni);

            DoubleAnimation widthAni = new DoubleAnimation(bounds.Width, new Duration(TimeSpan.FromSeconds(0.3)));
            Storyboard.SetTarget(widthAni, previewWindow);
            Storyboard.SetTargetProperty(widthAni, new PropertyPath(WidthProperty));

            sb.Children.Add(widthAni);
            sb.Completed += previewWindowStoryboard_Completed;

            // FillBehavior.Stop returns Top, Left, Width and Height to their set values once the
            // animation ends, when the window is hidden.
            sb.FillBehavior = FillBehavior.Stop;
            sb.Begin();

            _storyBoardCompletedTimer.Start();//启动预览页面计时器
            #endregion

            // This is set after Begin, so the earlier return for a null window leaves _isAnimation
            // false.
            _isAnimation = true;
        }

      
      
        /// <summary>
        /// Runs once: the timer is stopped and the field cleared before the shared finish step.
        /// </summary>
        private void storyBoardCompletedTimer_Tick(object sender, EventArgs e)
        {
            if (_storyBoardCompletedTimer == null)
            {
                return;
            }
            _storyBoardCompletedTimer.Stop();
            _storyBoardCompletedTimer = null;
            StopPreviewWindowStoryboard();
        }


        /// <summary>
        /// Finishes a drag: it stops the backup timer, clears _isAnimation so input works again,
        /// opens the dragged slide, clears the drag fields and hides the preview.
        /// </summary>
        private void StopPreviewWindowStoryboard()
        {
            if (_storyBoardCompletedTimer != null)
            {
                _storyBoardCompletedTimer.Stop();
            }

            //CORE-8267 【Web端】全屏放映时，左键快速单击球扫时程序无响应
            if (!_isAnimation)
            {
                // Only the first of the storyboard's Completed and the timer's tick gets past this
                // check; the later call returns here.
                return;
            }
            _isAnimation = false;
            if (_dragSlideItem == null)
            {
                return;
            }

            // PageNum counts from 1 and GoToSlideSmartly takes a zero-based index, so page 3 opens
            // index 2; numbers outside 1 to SlideCount are skipped.
            if (_dragSlideItem.PageNum > 0 && _dragSlideItem.PageNum <= ServiceManager.BoardService.SlideCount)
            {
                ServiceManager.BoardService.GoToSlideSmartly(_dragSlideItem.PageNum - 1);
            }

            _dragSlideItem = null;
            _dragBallItem = null;
            if (_currentPreviewWindow == null)
            {
                return;
            }
            //CORE-8502 隐藏窗口之前去掉元素的引用，避免用户点击前拍照片，然后又显示窗口导致图片显示异常的问题
            _previewElement = null;
            _currentPreviewWindow.Hide();
        }

        private void previewWindowStoryboard_Completed(object sender, EventArgs e)
        {
            StopPreviewWindowStoryboard();
        }

        /// <summary>
        /// 获得鼠标相面
        /// </summary>
        /// <returns></returns>
        private static Point GetMousePosition()
        {
            POINT p;
            GetCursorPos(out p);
            return new Point(p.X, p.Y);
        }

        /// <summary>
        /// 设置当前拖动预览的位置
        /// </summary>
        /// <param name="newMousePosition"></param>
        private void UpdatePreviewElementPosition(Point newMousePosition)
        {
            // GetCursorPos and PointToScreen give physical pixels, while Left and Top use 96 DPI
            // units; at DpiX 144 a screen X of 1500 becomes 1000.
            _previewWindow.Left = newMousePosition.X * 96 / ScreenHelper.DpiX;
            _previewWindow.Top = newMousePosition.Y * 96 / ScreenHelper.DpiY;
        }


        /// <summary>
        /// 拖动事件中鼠标位置
        /// </summary>
        private void SlideListBox_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            //Mouse
            var mousePosition = GetMousePosition();

            // p2 minus p is the grab point's offset in screen pixels, and subtracting it from the
            // cursor keeps that point under the cursor. At 150% scaling a grab at (20,10) becomes
            // (30,15) pixels, so a cursor at (900,600) puts the corner at (870,585).
            var p = BollListBox.PointToScreen(new Point(0, 0));
            var p2 = BollListBox.PointToScreen(_mouseInSlideItemPosition);

            Point newMousePosition = new Point(mousePosition.X - p2.X + p.X, mousePosition.Y - p2.Y + p.Y);

            UpdatePreviewElementPosition(newMousePosition);
        }

        private void CreateDragPreview(SlideSnap item)
        {
            // The VisualBrush paints the thumbnail itself at 80% opacity; hit testing is off so
            // the preview never takes the pointer.
            _previewElement = new Border
            {
                Background = new VisualBrush(item),
                Width = item.ActualWidth,
                Height = item.ActualHeight,
                Opacity = 0.8,
                IsHitTestVisible = false
            };

            // The reused window first appears at this control's top-left corner, converted to 96
            // DPI units, and moves to the cursor on the first QueryContinueDrag.
            Point screenPoint = PointToScreen(new Point(0, 0));

            if (_previewWindow == null)
            {
                _previewWindow = new PreviewWindow();
            }
            _previewWindow.Content = _previewElement;
            // The window takes the thumbnail's size, which the zoom's Width and Height animations then grow.
            _previewWindow.Width = item.ActualWidth;
            _previewWindow.Height = item.ActualHeight;
            _previewWindow.Left = screenPoint.X * 96 / ScreenHelper.DpiX;
            _previewWindow.Top = screenPoint.Y * 96 / ScreenHelper.DpiY;

            _previewWindow.Show();
        }

        /// <summary>
        /// Loads all groups and then follows later changes to the slide collection.
        /// </summary>
        public void Show(DockPanelActionArgs args)
        {
            args.UseDefaultStoryboard = true;
            // 初始化时 将数据加载进来
            InitData();

            ServiceManager.SlideService.SlideCollection.CollectionChanged += SlideCollectionOnCollectionChanged;
        }

        /// <summary>
        /// Only a forced hide closes the panel, clearing the groups and stopping change tracking;
        /// any other hide request is cancelled, so the panel stays open.
        /// </summary>
        public void Hide(DockPanelActionArgs args)
        {
            if (args.IsForce)
            {
                args.UseDefaultStoryboard = true;

                _groupCollection.Clear();

                ServiceManager.SlideService.SlideCollection.CollectionChanged -= SlideCollectionOnCollectionChanged;
            }
            else
            {
                args.IsCanceled = true;
            }
        }

        private void SlideCollectionOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Adds and removes rebuild every group from the full collection, a Reset force-hides
            // the panel, and Move and Replace change nothing here.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    InitData();
                    break;
                case NotifyCollectionChangedAction.Remove:
                    InitData();
                    break;
                case NotifyCollectionChangedAction.Reset:
                    ServiceManager.ToolContainerService.HidePanel("SlideBallManager", true);
                    break;
            }
        }

        /// <summary>
        /// Two ints in order, matching the point that GetCursorPos fills; the implicit conversion
        /// gives a WPF Point in the same pixel units.
        /// </summary>
        public struct POINT
        {
            public int X;
            public int Y;

            public static implicit operator Point(POINT point)
            {
                return new Point(point.X, point.Y);
            }
        }
    }
}
