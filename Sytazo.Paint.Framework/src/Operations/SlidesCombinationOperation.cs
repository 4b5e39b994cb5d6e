/*
 * Groups several undo/redo operations into one combined operation tied to a Board and a non-empty
 * list of slide IDs. Each constructor hands the operations to CombinationOperation first and only
 * then checks its own arguments. A null or empty slide list or a null Board therefore throws after
 * the base has already received the operations. The overloads differ only in taking slides or IDs,
 * and an IList or a params array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Documents;

namespace Sytazo.Paint.Framework.Operations
{
    /// <summary>
    /// 表示组合撤销重做操作
    /// </summary>
    /// <remarks>外部项目也可以使用</remarks>
    public class SlidesCombinationOperation : CombinationOperation, ISlidesOperationBase, IBoardOperationBase
    {
        /// <summary>
        /// 操作所在的实例
        /// </summary>
        public Board Board { get; }

        /// <summary>
        /// 操作对应的页面的 ID
        /// </summary>
        public IReadOnlyList<string> SlideIdList { get; }

        /// <summary>
        /// 初始化 <see cref="SlidesCombinationOperation"/> 类
        /// </summary>
        /// <param name="slideIdList"></param>
        /// <param name="board"></param>
        /// <param name="operations">要添加的撤销重做操作</param>
        public SlidesCombinationOperation([NotNull]IReadOnlyList<string> slideIdList, [NotNull]Board board, IList<IOperation> operations) : base(operations)
        {
            // Null is checked before Count, so a null list gives ArgumentNullException and an
            // empty one gives ArgumentException. The list is stored by reference, not copied, so
            // later changes through the caller's list show through SlideIdList.
            if (slideIdList == null) throw new ArgumentNullException(nameof(slideIdList));
            if (slideIdList.Count == 0) throw new ArgumentException("不能传入空页面列表");
            if (board == null) throw new ArgumentNullException(nameof(board));
            SlideIdList = slideIdList;
            Board = board;
        }

        /// <summary>
        /// 初始化 <see cref="SlidesCombinationOperation"/> 类
        /// </summary>
        /// <param name="slideList"></param>
        /// <param name="board"></param>
        /// <param name="operations">要添加的撤销重做操作</param>
        public SlidesCombinationOperation([NotNull] IReadOnlyList<Slide> slideList, [NotNull] Board board, IList<IOperation> operations) : base(operations)
        {
            if (slideList == null) throw new ArgumentNullException(nameof(slideList));
            if (slideList.Count == 0) throw new ArgumentException("不能传入空页面列表");
            if (board == null) throw new ArgumentNullException(nameof(board));
            // IDs are read eagerly by ToList, so two slides with IDs a and b yield a separate list
            // of "a" and "b" that later changes to the slide list do not affect. A null entry in
            // the list throws NullReferenceException from slide.Id.
            SlideIdList = slideList.Select(slide => slide.Id).ToList();
            Board = board;
        }

        /// <summary>
        /// 初始化 <see cref="SlidesCombinationOperation"/> 类
        /// </summary>
        /// <param name="slideIdList"></param>
        /// <param name="board"></param>
        /// <param name="operations">要添加的撤销重做操作</param>
        public SlidesCombinationOperation([NotNull] IReadOnlyList<string> slideIdList, [NotNull] Board board, params IOperation[] operations) : base(operations)
        {
            // The checks are the same as in the IList overload. With params, the operations can be
            // written inline, and passing none gives the base an empty array.
            if (slideIdList == null) throw new ArgumentNullException(nameof(slideIdList));
            if (slideIdList.Count == 0) throw new ArgumentException("不能传入空页面列表");
            if (board == null) throw new ArgumentNullException(nameof(board));
            SlideIdList = slideIdList;
            Board = board;
        }

        /// <summary>
        /// 初始化 <see cref="SlidesCombinationOperation"/> 类
        /// </summary>
        /// <param name="slideList"></param>
        /// <param name="board"></param>
        /// <param name="operations">要添加的撤销重做操作</param>
        public SlidesCombinationOperation([NotNull] IReadOnlyList<Slide> slideList, [NotNull] Board board, params IOperation[] operations) : base(operations)
        {
            if (slideList == null) throw new ArgumentNullException(nameof(slideList));
            if (slideList.Count == 0) throw new ArgumentException("不能传入空页面列表");
            if (board == null) throw new ArgumentNullException(nameof(board));
            SlideIdList = slideList.Select(slide => slide.Id).ToList();
            Board = board;
        }
    }
}
