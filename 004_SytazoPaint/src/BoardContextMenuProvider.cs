/*
 * Keeps the board's context-menu provider in an attached property that is inherited down the
 * element tree, and supplies a default when none is set. Because the property is registered with
 * Inherits, a value set on a Board is read by its descendants, so lookups on hosted elements find
 * the board's provider. The default BoardContextMenuProvider returns null for both menus. The
 * extension methods check their arguments and read the property. When it is empty, they create a
 * default provider and store it on the board.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint
{
    /// <summary>
    /// 黑板右键菜单提供者。
    /// </summary>
    public class BoardContextMenuProvider : IBoardContextMenuProvider
    {
        /// <summary>
        /// Inherits makes a value set on an ancestor readable from every descendant until a
        /// descendant sets its own.
        /// </summary>
        internal static readonly DependencyProperty ContextMenuProviderProperty =
            DependencyProperty.RegisterAttached(
                "ContextMenuProvider",
                typeof(IBoardContextMenuProvider),
                typeof(BoardContextMenuProvider),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        internal static void SetContextMenuProvider(DependencyObject element, IBoardContextMenuProvider value)
        {
            element.SetValue(ContextMenuProviderProperty, value);
        }

        internal static IBoardContextMenuProvider GetContextMenuProvider(DependencyObject element)
        {
            return (IBoardContextMenuProvider)element.GetValue(ContextMenuProviderProperty);
        }

        ContextMenu IBoardContextMenuProvider.GetContextMenu()
        {
            // A null menu tells callers there is nothing to open.
            return null;
        }

        ContextMenu IBoardContextMenuProvider.GetContextMenu(IList<Element> selectedElements)
        {
            return null;
        }
    }

    public static class BoardContextMenuExtensions
    {
        public static void SetContextMenuProvider([NotNull] this Board board, [NotNull] IBoardContextMenuProvider generator)
        {
            if (board == null)
            {
                throw new System.ArgumentNullException(nameof(board));
            }

            if (generator == null)
            {
                throw new System.ArgumentNullException(nameof(generator));
            }

            board.SetValue(BoardContextMenuProvider.ContextMenuProviderProperty, generator);
        }

        [NotNull]
        public static IBoardContextMenuProvider GetContextMenuProvider([NotNull] this Board board)
        {
            if (board == null)
            {
                throw new System.ArgumentNullException(nameof(board));
            }

            var provider = (IBoardContextMenuProvider)board.GetValue(BoardContextMenuProvider.ContextMenuProviderProperty);
            if (provider == null)
            {
                // Stored on the board, so later calls return this same instance.
                provider = new BoardContextMenuProvider();
                SetContextMenuProvider(board, provider);
            }

            return provider;
        }

        [CanBeNull]
        public static IBoardContextMenuProvider GetBoardContextMenuProvider([NotNull] this Slide slide)
        {
            if (slide == null)
            {
                throw new System.ArgumentNullException(nameof(slide));
            }

            var provider = (IBoardContextMenuProvider)slide.GetValue(BoardContextMenuProvider.ContextMenuProviderProperty);
            if (provider == null)
            {
                // When the slide has no Board parent, nothing is stored and null is returned.
                // Otherwise a default is stored on the board and returned.
                if (slide.Parent is Board board)
                {
                    provider = new BoardContextMenuProvider();
                    SetContextMenuProvider(board, provider);
                }
            }

            return provider;
        }
    }
}
