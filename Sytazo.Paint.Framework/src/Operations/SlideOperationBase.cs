using System;
using Sytazo.ComponentModel;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Documents;

namespace Sytazo.Paint.Framework.Operations
{
    /// <summary>
    /// 描述针对页面的操作的基类
    /// </summary>
    /// <remarks>需要 DI，与 Paint 紧密相关</remarks>
    public abstract class SlideOperationBase : NotifyOperation, IInjectBoardOperation, ISlideOperationBase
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
        /// 使用页面ID初始化 <see cref="SlideOperationBase"/>
        /// </summary>
        /// <param name="slideId">页面ID</param>
        protected SlideOperationBase(string slideId)
        {
            SlideId = slideId;
        }

        /// <summary>
        /// 使用页面所在的页面初始化 <see cref="SlideOperationBase"/>
        /// </summary>
        /// <param name="slide">页面所在的页面</param>
        protected SlideOperationBase([NotNull] Slide slide)
        {
            // This check runs before the setter, whose own null check would otherwise report the
            // name "value".
            if (slide == null) throw new ArgumentNullException(nameof(slide));
            SlideId = slide.Id;
        }

        /// <summary>
        /// 操作关联的页面ID
        /// </summary>
        public string SlideId
        {
            get => _slideId;
            // SlideId can never be null here, unlike ElementOperationBase.
            protected set => _slideId = value ?? throw new ArgumentNullException(nameof(value));
        }

        #region IInjectBoardOperation Implement

        /// <summary>
        /// The board is not given in the constructor; GetBoard and GetSlide throw
        /// MemberNullException until it is injected.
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

        #region Getter

        /// <summary>
        /// 使用页面获取 <see cref="Board"/> 实例
        /// </summary>
        /// <returns><see cref="Board"/> 实例</returns>
        protected Board GetBoard() => this.GetOperationBoard();

        #endregion
    }
}
