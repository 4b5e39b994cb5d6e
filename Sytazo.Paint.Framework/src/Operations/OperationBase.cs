/*
 * Obsolete counterpart of ElementOperationBase for operations on one slide. It stores the slide ID
 * and a publicly settable Board, and resolves the slide itself instead of going through the shared
 * extension method. Its attributes hide it from code completion and make each use raise an
 * obsolete warning that points to ElementOperationBase.
 */
using System;
using Sytazo.ComponentModel;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Documents;

namespace Sytazo.Paint.Framework.Operations
{
    /// <summary>
    /// 描述针对页面上某个元素的操作的基类
    /// </summary>
    [Obsolete("无法说明这是给 Paint 提供的基类，请使用 ElementOperationBase 代替")]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public abstract class OperationBase : NotifyOperation, IBoardOperation
    {
        private string _slideId;
        private Board _board;

        /// <summary>
        /// 使用页面ID初始化 <see cref="OperationBase"/>
        /// </summary>
        /// <param name="slideId">页面ID</param>
        protected OperationBase(string slideId)
        {
            SlideId = slideId;
        }

        /// <summary>
        /// 使用页面所在的页面初始化 <see cref="OperationBase"/>
        /// </summary>
        /// <param name="slide">页面所在的页面</param>
        protected OperationBase([NotNull] Slide slide) : this(slide.Id)
        {
        }

        /// <summary>
        /// 使用页面上的元素初始化 <see cref="OperationBase"/>
        /// </summary>
        /// <param name="element">页面上的元素</param>
        protected OperationBase(Element element)
        {
            // An element on no slide leaves SlideId null, which makes GetSlide throw later. If
            // DebuggingProperties.IsDebug is set and the element also has no WPF window,
            // construction throws instead.
            var slide = Slide.GetSlide(element);
            if (slide == null)
            {
                if (System.Windows.Window.GetWindow(element) == null)
                {
                    if (DebuggingProperties.IsDebug)
                        throw new ArgumentException("元素不在页面上，同时不是任何一个已知窗口上，是否创建对象的时机出错。");
                    return;
                }

                return;
            }

            SlideId = slide.Id;
        }

        /// <summary>
        /// 操作关联的页面ID
        /// </summary>
        [CanBeNull]
        public string SlideId
        {
            get => _slideId;
            protected set => _slideId = value;
        }

        /// <summary>
        /// 获取关联的页面
        /// </summary>
        protected Slide GetSlide()
        {
            // Both checks fail with InvalidOperationException before any lookup. The result of
            // GetSlideById is returned exactly as that method gives it, with no null check here.
            if (SlideId == null)
                throw new InvalidOperationException("调用GetSlide时，SlideId不能为空");
            if (Board == null)
                throw new InvalidOperationException("找不到 Board，请检查是否注入Board，是否使用 BoardUndoRedoProvider ");
            return Board.GetSlideById(SlideId);
        }

        /// <summary>
        /// 操作所在的实例
        /// </summary>
        public Board Board
        {
            get => _board;
            set => _board = value;
        }
    }
}
