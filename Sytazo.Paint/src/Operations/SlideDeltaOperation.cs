/*
 * Obsolete with error set to true, so any use fails to compile. It restores a slide's background
 * and extensions from one of two save infos. Only the slide's id is kept, and the slide is
 * resolved through the Board property on each call, so Board must be set before undo or redo. Each
 * direction applies its changes first and calls the base implementation last.
 */
using System;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Documents;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Operations
{
    /// <summary>
    /// 操作表示幻灯片的保存信息发生了变更。
    /// </summary>
    [Obsolete("请使用 SlideExtensionsDeltaOperation 和 SlideBackgroundDeltaOperation 代替", true)]
    public class SlideDeltaOperation : NotifyOperation, IBoardOperation
    {
        /// <summary>
        /// 幻灯片所在的画板。
        /// </summary>
        private Board board;

        /// <summary>
        /// 操作前的幻灯片的保存信息。
        /// </summary>
        private readonly SlideSaveInfo oldSaveInfo;

        /// <summary>
        /// 操作后的幻灯片的保存信息。
        /// </summary>
        private readonly SlideSaveInfo newSaveInfo;

        /// <summary>
        /// 被操作的幻灯片的 ID。
        /// </summary>
        private readonly string slideId;

        /// <summary>
        /// 初始化 <see cref="SlideDeltaOperation"/> 类的新实例。
        /// </summary>
        public SlideDeltaOperation(Slide slide, SlideSaveInfo oldSaveInfo, SlideSaveInfo newSaveInfo)
        {
            this.slideId = slide.Id;
            this.oldSaveInfo = oldSaveInfo;
            this.newSaveInfo = newSaveInfo;
        }

        /// <summary>
        /// 获取被操作的幻灯片的 ID。
        /// </summary>
        public string SlideId => slideId;

        /// <summary>
        /// Set from outside; GetSlide looks the slide up here, so this must hold the board that
        /// contains it.
        /// </summary>
        public Board Board
        {
            get { return board; }
            set { board = value; }
        }

        /// <summary>
        /// 重复操作。
        /// </summary>
        [Obsolete]
        public override void Redo()
        {
            var slide = GetSlide();

            // The stored background is cast to Brush, so a save info holding any other type makes
            // this cast throw.
            slide.Background = (Brush)newSaveInfo.Background;
            SaveInfoProvider.SetExtensions(newSaveInfo, slide.Extensions);

            base.Redo();
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        [Obsolete]
        public override void Undo()
        {
            var slide = GetSlide();

            slide.Background = (Brush)oldSaveInfo.Background;
            SaveInfoProvider.SetExtensions(oldSaveInfo, slide.Extensions);

            base.Undo();
        }

        /// <summary>
        /// 根据 ID 获取当前实例需要操作的幻灯片。
        /// </summary>
        /// <returns>需要操作的幻灯片。</returns>
        private Slide GetSlide()
        {
            // Throws InvalidOperationException when no id was recorded, before Board is read.
            if (slideId is null)
            {
                throw new InvalidOperationException($"调用{nameof(GetSlide)}时，{nameof(SlideId)}不能为空");
            }

            return Board.GetSlideById(slideId);
        }
    }
}
