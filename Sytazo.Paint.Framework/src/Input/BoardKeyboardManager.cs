/*
 * Answers whether Shift, Ctrl or Alt is held for a given Board. GetBoardKeyboardManager creates
 * one manager per Board on first request and stores it in an attached property on that Board, so
 * later calls get the same instance. A Slide whose Parent is not a Board gets a new manager with
 * no provider instead. A manager with a provider reads modifier state through
 * ModifierKeysProvider, which caches Keyboard.Modifiers and drops the cache on every key down or
 * key up the Board previews. A manager without a provider polls the left and right physical keys
 * on each read.
 */
namespace Sytazo.Paint.Framework.Input
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Input;
    
    /// <summary>
    /// 辅助处理键盘相关逻辑。
    /// </summary>
    internal class BoardKeyboardManager
    {
        /// <summary>
        /// Holds the Board's manager; the default of null marks a Board that has no manager yet.
        /// </summary>
        private static readonly DependencyProperty BoardKeyboardManagerProperty =
            DependencyProperty.RegisterAttached("BoardKeyboardManager", typeof(BoardKeyboardManager), typeof(BoardKeyboardManager), new PropertyMetadata(null));

        /// <summary>
        /// 键盘状态持有器。
        /// </summary>
        private readonly ModifierKeysProvider provider;

        /// <summary>
        /// 此单例构造函数设计上是不会被调用的。
        /// </summary>
        private BoardKeyboardManager()
        {
        }

        /// <summary>
        /// 初始化 <see cref="BoardKeyboardManager"/> 类的新实例。
        /// </summary>
        /// <param name="board">关联到哪个 <see cref="Board"/>。</param>
        private BoardKeyboardManager(Board board)
        {
            this.provider = new ModifierKeysProvider(board);
        }

        /// <summary>
        /// 根据 Slide 实例获取 <see cref="BoardKeyboardManager"/>。
        /// </summary>
        /// <param name="slide">需要的特殊 Slide 页面。</param>
        /// <returns>会返回实例或空实例。</returns>
        public static BoardKeyboardManager GetBoardKeyboardManager(Slide slide)
        {
            var board = slide.Parent as Board;
            if (board == null)
            {
                // This instance is not stored, so each call for a detached Slide builds a new one;
                // its provider stays null, so the With* properties fall back to polling Keyboard.
                return new BoardKeyboardManager();
            }

            return GetBoardKeyboardManager(board);
        }

        /// <summary>
        /// 根据 Board 实例获取 <see cref="BoardKeyboardManager"/>。
        /// </summary>
        /// <param name="board">需要的特殊 board 实例。</param>
        /// <returns>会返回实例。</returns>
        public static BoardKeyboardManager GetBoardKeyboardManager(Board board)
        {
            var manager = (BoardKeyboardManager)board.GetValue(BoardKeyboardManagerProperty);
            if (manager == null)
            {
                // Built once per Board and stored right away, because the provider's constructor
                // subscribes to the Board's key events and a new manager on every call would add
                // another pair of handlers each time.
                manager = new BoardKeyboardManager(board);
                board.SetValue(BoardKeyboardManagerProperty, manager);
            }

            return manager;
        }

        /// <summary>
        /// 是否按下了 Shift 键。
        /// </summary>
        public bool WithShift
        {
            [SuppressMessage("ReSharper", "ConditionIsAlwaysTrueOrFalse", Justification = "除非修改了 Board 便使用 boardKeyboardManager = null")]
            get
            {
                // The provider is null only for an instance built by the parameterless
                // constructor.
                if (this.provider != null)
                {
                    ModifierKeys modifierKeys = this.provider.CurrentModifierKeys;
                    return modifierKeys.HasFlag(ModifierKeys.Shift);
                }

                return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
            }
        }

        /// <summary>
        /// 是否按下了 Control 键。
        /// </summary>
        public bool WithCtrl
        {
            [SuppressMessage("ReSharper", "ConditionIsAlwaysTrueOrFalse", Justification = "除非修改了 Board 便使用 boardKeyboardManager = null")]
            get
            {
                if (this.provider != null)
                {
                    ModifierKeys modifierKeys = this.provider.CurrentModifierKeys;
                    return modifierKeys.HasFlag(ModifierKeys.Control);
                }

                return Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            }
        }

        /// <summary>
        /// 是否按下了 Alt 键。
        /// </summary>
        public bool WithAlt
        {
            [SuppressMessage("ReSharper", "ConditionIsAlwaysTrueOrFalse", Justification = "除非修改了 Board 便使用 boardKeyboardManager = null")]
            get
            {
                if (this.provider != null)
                {
                    ModifierKeys modifierKeys = this.provider.CurrentModifierKeys;
                    return modifierKeys.HasFlag(ModifierKeys.Alt);
                }

                return Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt);
            }
        }

        /// <summary>
        /// 用于独立管理 <see cref="Board"/> 的修饰键。
        /// </summary>
        private class ModifierKeysProvider
        {
            private ModifierKeys? modifierKeys;

            public ModifierKeysProvider(Board board)
            {
                // Passing true for handledEventsToo makes the cache drop even when another handler
                // has already marked the key event as handled.
                board.AddHandler(UIElement.PreviewKeyDownEvent, new KeyEventHandler(this.Board_KeyChanged), true);
                board.AddHandler(UIElement.PreviewKeyUpEvent, new KeyEventHandler(this.Board_KeyChanged), true);
            }

            private void Board_KeyChanged(object sender, KeyEventArgs e)
            {
                this.modifierKeys = null;
            }

            /// <summary>
            /// Reads Keyboard.Modifiers on the first request after a key event and reuses that
            /// value until the next one. For example, with Ctrl and Shift held the cached value has
            /// the Control and Shift flags, so WithCtrl and WithShift are true and WithAlt is
            /// false.
            /// </summary>
            public ModifierKeys CurrentModifierKeys => this.modifierKeys ?? (this.modifierKeys = Keyboard.Modifiers).Value;
        }
    }
}
