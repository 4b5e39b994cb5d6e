/*
 * Undoable change of a slide's background and extensions: Redo and Undo apply the new or old saved
 * info to the slide, then call the base NotifyOperation method.
 */
using System.Windows.Media;
using Sytazo.Documents;

namespace Sytazo.Paint.Operations
{
    public class SlideDeltaOperation: NotifyOperation
    {
        private readonly SlideSaveInfo _oldSaveInfo;
        private readonly SlideSaveInfo _newSaveInfo;
        private readonly Slide _slide;

        public SlideDeltaOperation(Slide slide, SlideSaveInfo oldSaveInfo, SlideSaveInfo newSaveInfo)
        {
            _slide = slide;
            _oldSaveInfo = oldSaveInfo;
            _newSaveInfo = newSaveInfo;
        }

        public override void Redo()
        {
            // The saved background is cast to Brush, so a non-Brush value throws
            // InvalidCastException.
            _slide.Background = (Brush)_newSaveInfo.Background;
            _newSaveInfo.SetExtensions(_slide.Extensions);
            base.Redo();
        }

        public override void Undo()
        {
            _slide.Background = (Brush)_oldSaveInfo.Background;
            _oldSaveInfo.SetExtensions(_slide.Extensions);
            base.Undo();
        }
    }
}
