/*
 * Selection mode, sensitive to the Control key. It combines slide focus, the selection cursor, and
 * a hit-test operation that wraps element selection and board selection, with simulation enabled
 * for board selection.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Sytazo.Windows.Input;

namespace Sytazo.Paint {
  [ModeKeyModifiersSensitive(ModifierKeys.Control)]
  public class SelectionMode : CompositeMode {
    public SelectionMode() {
      ModeOperations = new List<IModeOperation>
      {
        new SlideFocusModeOperation(),
        new SelectionCursorModeOperation(),
        new HitTestModeOperation(
                                 new SelectionForElementModeOperation(),
                                 new SelectionForBoardModeOperation()
                                 {
                                   IsSimulateEnabled = true
                                 }
                                ) 
      };
    }
  }
}
