/*
 * Extension methods that read and write a board's context-menu provider through the attached
 * ContextMenuProvider property declared on BoardContextMenuProvider. Both getters fill an unset
 * value lazily: they create a default BoardContextMenuProvider and store it on the board, so later
 * reads return that same instance. Because the property is inherited, a slide in the board's tree
 * can see the board's provider without holding its own.
 */
using System;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 与板书右键菜单相关的扩展方法
    /// </summary>
    public static class BoardContextMenuExtensions
    {
        /// <summary>
        /// 指定右键菜单内容提供器
        /// </summary>
        /// <param name="board"></param>
        /// <param name="generator"></param>
        public static void SetContextMenuProvider([NotNull] this Board board,
            [NotNull] IBoardContextMenuProvider generator)
        {
            if (board == null)
                throw new ArgumentNullException(nameof(board));
            if (generator == null)
                throw new ArgumentNullException(nameof(generator));
            // Stored as a local value on the board, replacing any provider set before.
            board.SetValue(BoardContextMenuProvider.ContextMenuProviderProperty, generator);
        }

        /// <summary>
        /// 获取右键菜单内容提供器
        /// </summary>
        /// <param name="board"></param>
        [NotNull]
        public static IBoardContextMenuProvider GetContextMenuProvider([NotNull] this Board board)
        {
            if (board == null)
                throw new ArgumentNullException(nameof(board));
            IBoardContextMenuProvider contextMenuProvider =
                (IBoardContextMenuProvider)board.GetValue(BoardContextMenuProvider.ContextMenuProviderProperty);

            // Null means no provider was ever set. The default one is stored on the board, so
            // every later call returns this same instance instead of a new one.
            if (contextMenuProvider == null)
            {
                contextMenuProvider = new BoardContextMenuProvider();
                board.SetContextMenuProvider(contextMenuProvider);
            }

            return contextMenuProvider;
        }

        /// <summary>
        /// 获取右键菜单内容提供器
        /// </summary>
        /// <param name="slide"></param>
        [CanBeNull]
        public static IBoardContextMenuProvider GetBoardContextMenuProvider([NotNull] this Slide slide)
        {
            if (slide == null)
                throw new ArgumentNullException(nameof(slide));
            IBoardContextMenuProvider contextMenuProvider =
                (IBoardContextMenuProvider)slide.GetValue(BoardContextMenuProvider.ContextMenuProviderProperty);

            if (contextMenuProvider == null)
            {
                // Creation happens only when the slide's Parent is a Board, and the provider is
                // stored on that board rather than on the slide. Any other parent, or none, leaves
                // the result null.
                if (slide.Parent is Board board)
                {
                    contextMenuProvider = new BoardContextMenuProvider();
                    board.SetContextMenuProvider(contextMenuProvider);
                }
            }

            return contextMenuProvider;
        }
    }
}
