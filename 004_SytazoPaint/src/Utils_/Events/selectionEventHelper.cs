/*
 * Relays selection lifecycle notifications through four public static delegate fields that any
 * code can assign or combine. Each On method invokes its matching field with the sender and
 * arguments unchanged, and does nothing when no handler is attached.
 */
using System;

namespace Sytazo.Paint.Utils_.Events {
  public class SelectionEventHelper {
    public static EventHandler<SelectEventArgs> SelectStartedEvent;
    public static EventHandler<SelectEventArgs> SelectingEvent;
    public static EventHandler<SelectEventArgs> SelectCompletedEvent;
    public static EventHandler<SelectEventArgs> SelectCancelEvent;
    public static void OnSelectStarted(object sender, SelectEventArgs e) {
      SelectStartedEvent?.Invoke(sender, e);
    }

    public static void OnSelecting(object sender, SelectEventArgs e) {
      SelectingEvent?.Invoke(sender, e);
    }

    public static void OnSelectCompleted(object sender, SelectEventArgs e) {
      SelectCompletedEvent?.Invoke(sender, e);
    }

    public static void OnSelectCanceled(object sender, SelectEventArgs e) {
      SelectCancelEvent?.Invoke(sender, e);
    }
  }
}
