/*
 * Builds the selection mode from three operations: slide focus, cursor handling, and a hit test
 * that picks element selection or board selection, with simulation enabled on the board one. It
 * reports Control as its keyboard modifier.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 选择模式。
    /// </summary>
    public class SelectionMode : CompositeMode, IModeKeyboardSensitive
    {
        /// <summary>
        /// 创建一个选择模式。
        /// </summary>
        public SelectionMode()
        {
            var defaultOperations = new List<IModeOperation>()
            {
                new SlideFocusModeOperation(),
                new SelectionCursorModeOperation(),
                new HitTestModeOperation(new SelectionForElementModeOperation(), new SelectionForBoardModeOperation { IsSimulateEnabled = true })
            };
            this.ModeOperations = defaultOperations;
        }
        
        ModifierKeys IModeKeyboardSensitive.Modifiers { get { return ModifierKeys.Control; } }
    }
}
