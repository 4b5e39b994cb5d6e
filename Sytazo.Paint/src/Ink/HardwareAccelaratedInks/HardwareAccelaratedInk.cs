/*
 * Base for hardware-accelerated inks. It holds the slide being drawn on, which only this assembly
 * can assign, and leaves the writing lifecycle of launch, start, stop and exit to subclasses.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Ink.HardwareAccelaratedInks
{
    public abstract class HardwareAccelaratedInk : IHardwareAccelaratedInk
    {
        private Slide currentSlide;

        public Slide CurrentSlide
        {
            get => currentSlide;
            internal set => currentSlide = value;
        }

        /// <summary>
        /// Reads the settings of type T from the current slide, so CurrentSlide must be assigned
        /// before a subclass calls this.
        /// </summary>
        protected T GetSetting<T>() where T : BoardSettings, new()
        {
            return CurrentSlide.GetSettings<T>();
        }
        public abstract void WritingLaunch();
        public abstract bool WritingStart();
        public abstract void WritingStop();
        public abstract void WritingExit();
    }
}
