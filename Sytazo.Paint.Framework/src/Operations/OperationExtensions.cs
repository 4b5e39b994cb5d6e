/*
 * Resolves the Board and Slide of an operation from the Board injected into it and the slide ID it
 * carries. The public GetBoard overloads for the three operation bases all delegate to
 * GetOperationBoard. GetSlide on the operation bases calls GetOperationSlide, which validates the
 * ID and the Board before asking the Board for the page.
 */
using System;
using System.Linq;
using Sytazo.ComponentModel;
using Sytazo.Contracts;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Framework.Operations
{
    /// <summary>
    /// 给 <see cref="IInjectBoardOperation"/> 对象实例提供的扩展方法
    /// </summary>
    public static class OperationExtensions
    {
        /// <summary>
        /// 获取 <see cref="IInjectBoardOperation"/> 对象所在的 <see cref="Board"/> 实例
        /// </summary>
        /// <param name="operation">操作实例</param>
        /// <returns><see cref="Board"/> 实例</returns>
        public static Board GetBoard(this SlideOperationBase operation)
        {
            return operation.GetOperationBoard();
        }

        /// <summary>
        /// 获取 <see cref="IInjectBoardOperation"/> 对象所在的 <see cref="Board"/> 实例
        /// </summary>
        /// <param name="operation">操作实例</param>
        /// <returns><see cref="Board"/> 实例</returns>
        public static Board GetBoard(this ElementOperationBase operation)
        {
            return operation.GetOperationBoard();
        }

        /// <summary>
        /// 获取 <see cref="IInjectBoardOperation"/> 对象所在的 <see cref="Board"/> 实例
        /// </summary>
        /// <param name="operation">操作实例</param>
        /// <returns><see cref="Board"/> 实例</returns>
        public static Board GetBoard(this ElementCombinationOperation operation)
        {
            return operation.GetOperationBoard();
        }

        /// <summary>
        /// Throws MemberNullException when no Board was injected, so callers get either the Board
        /// or an exception, never null.
        /// </summary>
        internal static Board GetOperationBoard(this IInjectBoardOperation boardOperation)
        {
            var board = boardOperation.Board;
            if (board == null)
                throw new MemberNullException("找不到 Board，请检查是否注入Board，是否使用 BoardUndoRedoProvider ");
            return board;
        }

        internal static Slide GetOperationSlide([NotNull] this ISlideOperationBase slideOperation)
        {
            if (slideOperation == null) throw new ArgumentNullException(nameof(slideOperation));
            var slideId = slideOperation.SlideId;
            if (slideId == null)
                throw new MemberNullException("SlideId", $"调用GetSlide时，SlideId不能为空，不规范的类型是 {slideOperation.GetType().FullName}");
            var board = slideOperation.Board;
            if (board == null)
                throw new MemberNullException("找不到 Board，请检查是否注入Board，是否使用 BoardUndoRedoProvider ");
            // A null lookup result becomes an exception only when DebuggingProperties.IsDebug is
            // set and the operation is not a SlideOperationBase; otherwise null is returned. The
            // debug exception stores every slide ID of the Board in its Data, joined with " ; ",
            // so a Board with pages a and b records "a ; b".
            var slide = board.GetSlideById(slideId);
            if (slide == null && DebuggingProperties.IsDebug && !(slideOperation is SlideOperationBase))
            {
                throw new MemberNullException("slide", $"在 {board} 找不到 id={slideId} 的页面，请检查页面是否存在") {
                    Data =
                    {
                        {"slideOperation", slideOperation.GetType().FullName },
                        {"Board 的所有页面", string.Join(" ; ", board.Slides.Select(temp => temp.Id)) }
                    }
                };
            }
            return slide;
        }
    }
}
