/*
 * Soft-pen writing mode. It fixes the ink settings when switched on, creates a SoftPenDynamicInk
 * with a fresh id for each stroke, and commits each finished stroke to the slide as a static Ink
 * with an undo entry.
 */
using System;
using System.Windows.Ink;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Settings;

namespace Sytazo.Paint.Inks
{
    public class SoftPenMode : PenMode
    {
        /// <summary>
        /// Set in OnSwitchOn before the base switch-on runs, and read by CreateDynamicInk for every
        /// stroke.
        /// </summary>
        private InkBoardSettings settings;

        protected internal override void AddInkIntoSlide(DynamicInk dynamicInk)
        {
            var staticInk = (Ink)dynamicInk.AsStatic();
            staticInk.SetId(dynamicInk.InkId);
            this.CurrentSlide.Add(staticInk);
            // Stored before the undo entry is inserted; PenMode then passes this Ink to
            // OnWritingCompleted.
            dynamicInk.Ink = staticInk;

            InsertAddingOperation(staticInk);
        }

        protected override void OnSwitchOn()
        {
            // 归一化
            if (this.InkBoardSettings.NormalizeInkThickness)
            {
                // A separate settings object is filled from the board settings and rescaled for
                // the slide, so the board's own thickness stays unchanged.
                this.settings = new InkBoardSettings();
                this.settings.UpdateBoardSettings(this.InkBoardSettings);
                settings.InkThickness *= InkThicknessUtils.GetInkThicknessScaleForNormalize(this.CurrentSlide);
            }
            else
            {
                this.settings = this.InkBoardSettings;
            }

            base.OnSwitchOn();
        }

        protected override DynamicInk CreateDynamicInk()
        {
            return new SoftPenDynamicInk(this.CurrentSlide, this.settings)
            {
                InkId = Guid.NewGuid().ToString("N")
            };
        }
    }
}
