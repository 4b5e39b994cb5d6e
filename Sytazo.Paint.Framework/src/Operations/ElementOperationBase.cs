/*
 * Serves as the base for undo/redo operations tied to one slide. It keeps the slide ID and the
 * Board that an undo/redo provider injects through the explicit IInjectBoardOperation.Board.
 * Derived classes supply OnRedo and OnUndo. GetSlide passes this object to GetOperationSlide,
 * which combines the ID with the injected Board only when the page is needed, so the Board must be
 * injected before GetSlide is called.
 */
using System;
using Sytazo.ComponentModel;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Documents;

namespace Sytazo.Paint.Framework.Operations
{
    /// <summary>
    /// 描述针对页面上某个元素的操作的顶级基类
    /// </summary>
    public abstract class ElementOperationBase : NotifyOperation, IInjectBoardOperation, IElementOperationBase, ISlideOperationBase
    {
        private string _slideId;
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
        /// 使用页面ID初始化 <see cref="ElementOperationBase"/>
        /// </summary>
        /// <param name="slideId">页面ID</param>
        protected ElementOperationBase(string slideId)
        {
            SlideId = slideId;
        }

        /// <summary>
        /// 使用页面所在的页面初始化 <see cref="ElementOperationBase"/>
        /// </summary>
        /// <param name="slide">页面所在的页面</param>
        protected ElementOperationBase([NotNull] Slide slide) : this(slide.Id)
        {
        }

        /// <summary>
        /// 使用页面上的元素初始化 <see cref="ElementOperationBase"/>
        /// </summary>
        /// <param name="element">页面上的元素</param>
        protected ElementOperationBase(Element element)
        {
            // When the element sits on no slide, SlideId stays null and GetSlide throws later. If
            // DebuggingProperties.IsDebug is set and the element also has no WPF window,
            // construction throws here instead.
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

        #region IInjectBoardOperation Implement

        /// <summary>
        /// Only the provider sets this, through the interface; GetOperationSlide and
        /// GetOperationBoard read it back.
        /// </summary>
        Board IInjectBoardOperation.Board
        {
            get => _board;
            set => _board = value;
        }

        #endregion

        #region IOperation implement

        /// <summary>
        /// 获取关联的页面
        /// </summary>
        public Slide GetSlide() => this.GetOperationSlide();

        #endregion
    }
}
