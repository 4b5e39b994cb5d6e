/*
 * Composite mode that erases by selection. It holds a SelectionEraseModeOperation whose drag
 * start, delta, completion and cancel events are forwarded to PointEraseEventHelper, plus an event
 * operation. By default only Ink elements can be erased. ErasingFilter replaces that predicate on
 * the inner operation.
 */
using System;
using System.Windows.Controls;

namespace Sytazo.Paint.Inks {
    public class SelectEraseMode : CompositeMode {
        private readonly SelectionEraseModeOperation _erasingMode;

        public SelectEraseMode() {
            _erasingMode = new SelectionEraseModeOperation() {
                ErasingFilter = OnlyInkCanBeErased
            };
            _erasingMode.DragCancelEvent += PointEraseEventHelper.OnPointEraseCanceled;
            _erasingMode.DragStartedEvent += PointEraseEventHelper.OnPointEraseStarted;
            _erasingMode.DragDeltaEvent += PointEraseEventHelper.OnPointErasing;
            _erasingMode.DragCompletedEvent += PointEraseEventHelper.OnPointEraseCompleted;
            ModeOperations.Add(_erasingMode);
            ModeOperations.Add(new SelectionEraseModeEventOperation());
        }

        public Predicate<Element> ErasingFilter {
            get => _erasingMode.ErasingFilter;
            set => _erasingMode.ErasingFilter = value;
        }

        private static bool OnlyInkCanBeErased(Element element) => element is Ink;
    }
}
