/*
 * Obsolete with error set to true, so using it fails to compile. It swaps a slide's Background
 * brush: the old value on undo, the new one on redo.
 */
using System;
using System.ComponentModel;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using System.Windows.Media;

namespace Sytazo.Paint.Operations
{
    /// <summary>
    /// 表示背景色彩改变的操作。<see cref="Slide.Background"/>
    /// </summary>
    [Obsolete("请使用 SlideBackgroundInfoDeltaOperation 替代。", true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SlideBackgroundDeltaOperation : SlideOperationBase
    {
        /// <summary>
        /// The brushes are stored as passed in, so every undo and redo assigns these same objects.
        /// </summary>
        private readonly Brush oldBackground;
        private readonly Brush newBackground;

        public SlideBackgroundDeltaOperation([NotNull] Slide slide, Brush oldBackground, Brush newBackground):base(slide)
        {
            this.oldBackground = oldBackground;
            this.newBackground = newBackground;
        }

        protected override void OnRedo()
        {
            GetSlide().Background = newBackground;
        }

        protected override void OnUndo()
        {
            GetSlide().Background = oldBackground;
        }
    }
}
