/*
 * Restores a slide's storage background and its extensions from one of two save infos. Redo
 * applies the new save info and undo the old one, both on the slide resolved by GetSlide each
 * time.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Operations
{
    /// <summary>
    /// 表示对幻灯片文件中拓展信息变更的操作（仅限 <see cref="Sytazo.Paint.Framework.Slide.Extensions"/>）。
    /// </summary>
    public class SlideExtensionsDeltaOperation : SlideOperationBase
    {
        private readonly SlideSaveInfo oldSaveInfo;
        private readonly SlideSaveInfo newSaveInfo;

        public SlideExtensionsDeltaOperation([NotNull] Slide slide, SlideSaveInfo oldSaveInfo,
            SlideSaveInfo newSaveInfo) : base(slide)
        {
            this.oldSaveInfo = oldSaveInfo;
            this.newSaveInfo = newSaveInfo;
        }

        protected override void OnRedo()
        {
            var slide = GetSlide();
            slide.ApplyStorageBackground(newSaveInfo.Background);
            SaveInfoProvider.SetExtensions(newSaveInfo, slide.Extensions);
        }

        protected override void OnUndo()
        {
            var slide = GetSlide();
            slide.ApplyStorageBackground(oldSaveInfo.Background);
            SaveInfoProvider.SetExtensions(oldSaveInfo, slide.Extensions);
        }
    }
}
