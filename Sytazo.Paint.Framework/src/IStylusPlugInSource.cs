/*
 * Declares the contract for an input surface: callers add, remove and query stylus plug-ins and
 * subscribe to its mouse, touch and manipulation events. Mouse and touch events come in preview
 * and non-preview pairs, while manipulation events have none.
 */
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// An input layer that takes stylus plug-ins and raises the pointer, touch and manipulation
    /// events of the board.
    /// </summary>
    public interface IStylusPlugInSource
    {
        /// <summary>
        /// Each of these three members works on one StylusPlugIn per call.
        /// </summary>
        void AddStylusPlugIns(StylusPlugIn stylusPlugIns);
        void RemoveStylusPlugIns(StylusPlugIn stylusPlugIns);
        bool ContainsStylusPlugIns(StylusPlugIn stylusPlugIns);

        /// <summary>
        /// Handlers get MouseButtonEventArgs, so they can tell which button changed.
        /// </summary>
        event MouseButtonEventHandler PreviewMouseDown;
        event MouseButtonEventHandler MouseDown;
        event MouseButtonEventHandler PreviewMouseUp;
        event MouseButtonEventHandler MouseUp;

        /// <summary>
        /// These use the generic EventHandler&lt;TouchEventArgs&gt; rather than TouchEventHandler,
        /// so handlers take (object, TouchEventArgs).
        /// </summary>
        event EventHandler<TouchEventArgs> PreviewTouchDown;
        event EventHandler<TouchEventArgs> TouchDown;
        event EventHandler<TouchEventArgs> PreviewTouchMove;
        event EventHandler<TouchEventArgs> TouchMove;
        event EventHandler<TouchEventArgs> PreviewTouchUp;
        event EventHandler<TouchEventArgs> TouchUp;

        event EventHandler<ManipulationStartingEventArgs> ManipulationStarting;
        event EventHandler<ManipulationStartedEventArgs> ManipulationStarted;
        event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta;
        event EventHandler<ManipulationInertiaStartingEventArgs> ManipulationInertiaStarting;
        event EventHandler<ManipulationBoundaryFeedbackEventArgs> ManipulationBoundaryFeedback;
        event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;
    }
}
