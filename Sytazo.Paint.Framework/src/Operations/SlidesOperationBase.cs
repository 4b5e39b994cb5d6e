/*
 * Base for undo/redo operations that span several slides. It holds a non-empty list of slide IDs
 * fixed at construction and a Board that can be reassigned through its public setter. Derived
 * classes supply OnRedo and OnUndo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Documents;

namespace Sytazo.Paint.Framework.Operations
{
    /// <summary>
    /// 描述针对多个页面的操作的基类
    /// </summary>
    public abstract class SlidesOperationBase : NotifyOperation, ISlidesOperationBase, IBoardOperationBase
    {
        private readonly IReadOnlyList<string> _slideIdList;
        private Board _board;

        /// <summary>
        /// 重做操作
        /// </summary>
        protected abstract override void OnRedo();

        /// <summary>
        /// 撤销操作
        /// </summary>
        protected abstract override void OnUndo();

        /// <summary>
        /// 使用页面ID列表初始化 <see cref="SlidesOperationBase"/>
        /// </summary>
        /// <param name="slideIdList">页面ID列表</param>
        /// <param name="board">表示当前操作所在的实例</param>
        protected SlidesOperationBase([NotNull] IReadOnlyList<string> slideIdList, [NotNull] Board board)
        {
            // The checks run in order, so a null list reports ArgumentNullException before the
            // empty-list ArgumentException. The given list is kept by reference.
            if (slideIdList == null) throw new ArgumentNullException(nameof(slideIdList));
            if (slideIdList.Count == 0) throw new ArgumentException("不能传入空页面列表");
            if (board == null) throw new ArgumentNullException(nameof(board));

            _slideIdList = slideIdList;
            this.Board = board;
        }

        /// <summary>
        /// 使用页面所在的页面列表 <see cref="SlidesOperationBase"/>
        /// </summary>
        /// <param name="slideList">页面所在的页面</param>
        /// <param name="board">表示当前操作所在的实例</param>
        protected SlidesOperationBase([NotNull] IReadOnlyList<Slide> slideList, [NotNull] Board board)
        {
            if (slideList == null) throw new ArgumentNullException(nameof(slideList));
            if (slideList.Count == 0) throw new ArgumentException("不能传入空页面列表");
            if (board == null) throw new ArgumentNullException(nameof(board));

            // Slides are mapped to their IDs once, so slides with IDs a and b become "a" and "b",
            // and later changes to the slides do not alter the stored IDs. A null slide entry
            // throws NullReferenceException.
            _slideIdList = slideList.Select(slide => slide.Id).ToList();
            this.Board = board;
        }

        /// <summary>
        /// 操作对应的页面的 ID
        /// </summary>
        public IReadOnlyList<string> SlideIdList => _slideIdList;

        /// <summary>
        /// 操作所在的实例
        /// </summary>
        public Board Board
        {
            // Unlike the constructors, the setter has no null check, so a later assignment can
            // replace or clear the Board given at construction.
            get => _board;
            set => _board = value;
        }
    }
}
