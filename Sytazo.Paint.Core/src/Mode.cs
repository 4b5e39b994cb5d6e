/*
 * Base class for the board's interaction modes. Its internal entry points for switching, slide
 * changes and device down, move and up forward to protected virtual hooks, which are empty here
 * and are overridden by subclasses. Switching on or off is skipped when the attached Board has no
 * current slide, and switching off clears the slide's selection first. Most state is read through
 * AttachedBoard, which must be set before those members are used.
 */
using System;
using Sytazo.Paint.Histories;

namespace Sytazo.Paint {
    /// <summary>
    /// Defines interface that an interaction mode of <see cref="Board"/> element should implement.
    /// </summary>
    public abstract class Mode {

        public static Mode DefaultMode;

        /// <summary>
        /// This is a static event, so handlers stay subscribed across all modes until they are
        /// removed.
        /// </summary>
        public static event EventHandler SwitchToDefault;

        internal static void OnSwitchToDefault(object sender, EventArgs e) {
            if(SwitchToDefault != null) {
                SwitchToDefault(sender, e);
            }
        }

        internal void SwitchOn() {
            if(CurrentSlide == null) return;
            OnSwitchOn();
        }

        internal void SwitchOff() {
            if(CurrentSlide == null) return;
            // Unselect runs before OnSwitchOff, so overrides see a slide with nothing selected.
            CurrentSlide.Unselect();
            OnSwitchOff();
        }

        internal void RaiseSlideChanging(Slide oldSlide, Slide newSlide) {
            OnSlideChanging(oldSlide , newSlide);
        }

        internal void RaiseSlideChanged(Slide oldSlide, Slide newSlide) {
            OnSlideChanged(oldSlide, newSlide);
        }

        internal virtual void DeviceDown(DeviceEventArgs e) {
            OnDeviceDown(e);
        }

        internal virtual void DeviceMove(DeviceEventArgs e) {
            OnDeviceMove(e);
        }

        internal virtual void DeviceUp(DeviceEventArgs e) {
            OnDeviceUp(e);
        }

        protected virtual void OnDeviceDown(DeviceEventArgs e) { }

        protected virtual void OnDeviceMove(DeviceEventArgs e) { }

        protected virtual void OnDeviceUp(DeviceEventArgs e) { }

        protected virtual void OnSwitchOn() { }

        protected virtual void OnSwitchOff() { }

        protected virtual void OnSlideChanging(Slide oldSlide, Slide newSlide) { }

        protected virtual void OnSlideChanged(Slide oldSlide, Slide newSlide) { }

        /// <summary>
        /// By default the point is returned unchanged; Mode2 overrides this to snap the point to
        /// alignment lines.
        /// </summary>
        protected virtual SlidePoint AlignDevicePointOverride(SlidePoint originPosition, ElementAlignments alignments) {
            return originPosition;
        }

        protected internal Board AttachedBoard { get; set; }

        /// <summary>
        /// This property, like CurrentSlide, State and UndoRedo, needs AttachedBoard to be set and
        /// throws while it is still null.
        /// </summary>
        protected System.Windows.UIElement EventSource { get { return AttachedBoard.EventSource; } }

        public bool IsEnable
        {
            get {
                return _isEnable;
            }
            set {
                _isEnable = value;
            }
        }

        private bool _isEnable = true;

        /// <summary>
        /// Gets the curent slide attached to the mode.
        /// </summary>
        public Slide CurrentSlide { get { return AttachedBoard.CurrentSlide; } }

        /// <summary>
        /// Gets the state of the selected slide.
        /// </summary>
        public BoardState State { get { return AttachedBoard.State; } }

        /// <summary>
        /// Gets the undo/redo service.
        /// </summary>
        public IUndoRedoService UndoRedo { get { return AttachedBoard.UndoRedoService; } }

        /// <summary>
        /// When true, Mode2 passes only the events of the earliest pressed device still down on to
        /// the hooks.
        /// </summary>
        protected bool ProcessSingleTouchPointOnly { get; set; }
    }
}
