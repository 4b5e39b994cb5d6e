/*
 * Exposes a Grid's protected stylus plug-in collection through public add, remove and contains
 * wrappers. It implements IStylusPlugInSource by forwarding each explicit interface event to the
 * Grid's own routed event of the same name. Code that holds only the interface can therefore
 * attach mouse, touch and manipulation handlers and manage plug-ins without referencing this type.
 * No handler lists are kept here, so the element's event store is the only state involved.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;

namespace Sytazo.Paint.Framework;

public class BoardEventSource : Grid, IStylusPlugInSource
{
    #region public void MethodAdd/Remove/ContainsStylusPlugIns(StylusPlugIns stylusPlugIns)

    /// <summary>
    /// UIElement.StylusPlugIns is protected, so these wrappers are the only way code outside the
    /// element can reach it; a plug-in added here receives stylus input for this element.
    /// </summary>
    public void AddStylusPlugIns(StylusPlugIn stylusPlugIns) =>
        this.StylusPlugIns.Add(stylusPlugIns);
    public void RemoveStylusPlugIns(StylusPlugIn stylusPlugIns) =>
        this.StylusPlugIns.Remove(stylusPlugIns);
    /// <summary>
    /// Reports membership without handing the collection itself to callers.
    /// </summary>
    public bool ContainsStylusPlugIns(StylusPlugIn stylusPlugIns) =>
        this.StylusPlugIns.Contains(stylusPlugIns);

    #endregion

    #region IStylusPlugInSource

    /// <summary>
    /// An explicit implementation whose accessors add and remove the handler on the Grid's routed
    /// event, so removing through the interface undoes an add made through either path. Preview
    /// events tunnel and fire before their bubbling counterparts.
    /// </summary>
    event MouseButtonEventHandler IStylusPlugInSource.PreviewMouseDown {
        add => this.PreviewMouseDown += value;
        remove => this.PreviewMouseDown -= value;
    }
    event MouseButtonEventHandler IStylusPlugInSource.MouseDown {
        add => this.MouseDown += value;
        remove => this.MouseDown -= value;
    }
    event MouseButtonEventHandler IStylusPlugInSource.PreviewMouseUp {
        add => this.PreviewMouseUp += value;
        remove => this.PreviewMouseUp -= value;
    }
    event MouseButtonEventHandler IStylusPlugInSource.MouseUp {
        add => this.MouseUp += value;
        remove => this.MouseUp -= value;
    }

    /// <summary>
    /// Touch events are forwarded the same way, each interface event mapping one to one onto the
    /// element's event with the same name and argument type.
    /// </summary>
    event EventHandler<TouchEventArgs> IStylusPlugInSource.PreviewTouchDown {
        add => this.PreviewTouchDown += value;
        remove => this.PreviewTouchDown -= value;
    }
    event EventHandler<TouchEventArgs> IStylusPlugInSource.TouchDown {
        add => this.TouchDown += value;
        remove => this.TouchDown -= value;
    }
    event EventHandler<TouchEventArgs> IStylusPlugInSource.PreviewTouchMove {
        add => this.PreviewTouchMove += value;
        remove => this.PreviewTouchMove -= value;
    }
    event EventHandler<TouchEventArgs> IStylusPlugInSource.TouchMove {
        add => this.TouchMove += value;
        remove => this.TouchMove -= value;
    }
    event EventHandler<TouchEventArgs> IStylusPlugInSource.PreviewTouchUp {
        add => this.PreviewTouchUp += value;
        remove => this.PreviewTouchUp -= value;
    }
    event EventHandler<TouchEventArgs> IStylusPlugInSource.TouchUp {
        add => this.TouchUp += value;
        remove => this.TouchUp -= value;
    }

    /// <summary>
    /// Manipulation events are forwarded unchanged; WPF raises them only when IsManipulationEnabled
    /// is true on the element.
    /// </summary>
    event EventHandler<ManipulationStartingEventArgs> IStylusPlugInSource.ManipulationStarting {
        add => this.ManipulationStarting += value;
        remove => this.ManipulationStarting -= value;
    }
    event EventHandler<ManipulationStartedEventArgs> IStylusPlugInSource.ManipulationStarted {
        add => this.ManipulationStarted += value;
        remove => this.ManipulationStarted -= value;
    }
    event EventHandler<ManipulationDeltaEventArgs> IStylusPlugInSource.ManipulationDelta {
        add => this.ManipulationDelta += value;
        remove => this.ManipulationDelta -= value;
    }
    event EventHandler<ManipulationInertiaStartingEventArgs> IStylusPlugInSource.ManipulationInertiaStarting {
        add => this.ManipulationInertiaStarting += value;
        remove => this.ManipulationInertiaStarting -= value;
    }
    event EventHandler<ManipulationBoundaryFeedbackEventArgs> IStylusPlugInSource.ManipulationBoundaryFeedback {
        add => this.ManipulationBoundaryFeedback += value;
        remove => this.ManipulationBoundaryFeedback -= value;
    }
    event EventHandler<ManipulationCompletedEventArgs> IStylusPlugInSource.ManipulationCompleted {
        add => this.ManipulationCompleted += value;
        remove => this.ManipulationCompleted -= value;
    }

    #endregion
}
