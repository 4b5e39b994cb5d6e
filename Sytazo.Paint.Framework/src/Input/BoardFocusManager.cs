namespace Sytazo.Paint.Framework.Input
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// 管理 <see cref="Board"/> 的焦点行为。
    /// </summary>
    internal class BoardFocusManager
    {
        private readonly Board board;

        /// <summary>
        /// 初始化一个 <see cref="BoardFocusManager"/> 类的新实例。
        /// </summary>
        /// <param name="board">要管理的 Board。</param>
        public BoardFocusManager(Board board)
        {
            this.board = board ?? throw new ArgumentNullException(nameof(board));

            // The board's event holds this handler, which keeps the manager alive for as long as
            // the board lives.
            board.CurrentSlideChanging += this.OnCurrentSlideChanging;
        }

        /// <summary>
        /// 在 CurrentSlide 属性变化之前获得通知
        /// </summary>
        /// <param name="sender">事件发出方。</param>
        /// <param name="e">事件参数。</param>
        private void OnCurrentSlideChanging(object sender, RoutedPropertyChangedEventArgs<Slide> e)
        {
            // 如果页面切换，则让 Focus 样式不再显示在老页面上
            if (Keyboard.FocusedElement is DependencyObject obj && Slide.GetSlide(obj) == e.OldValue)
            {
                // Focus moves to the board only when the focused element sits on the slide being
                // left. Focus elsewhere is not touched.
                this.board.Focus();
            }
        }

        /// <summary>
        /// 让一个 Borad 被 BoradFoucsManager 管理。
        /// </summary>
        /// <param name="board">被管理的对象。</param>
        [SuppressMessage("ReSharper", "UnusedVariable", Justification = "无用变量通常是正在管理的对象，如果不能形成对应关系可能会造成内存泄漏。")]
        public static void Manage(Board board)
        {
            // 当前对象会锁定对 board 的引用
            var manager = new BoardFocusManager(board);
        }
    }
}
