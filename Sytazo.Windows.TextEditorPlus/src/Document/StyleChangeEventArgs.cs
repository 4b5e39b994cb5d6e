/*
 * Carries the segment and the changed property kind of a style change for the DocumentManager's
 * StyleChanging and StyleChanged events, plus a flag marking changes replayed by undo or redo.
 */
using System;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    public class StyleChangeEventArgs : EventArgs
    {
        private bool _isFromUndoRedo;// 是否是由撤销或重做而引起的改变Char事件
        private ISegment _changedSegment;
        private PropertyType _changedProperty;

        /// <summary>
        /// DebuggerStepThrough makes the debugger step over this constructor instead of into it.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        public StyleChangeEventArgs(ISegment segment, PropertyType changedProperty)
        {
            ChangedSegment = segment;
            ChangedProperty = changedProperty;
        }

        /// <summary>
        /// StyleChangeOperation sets this to true on the args it raises, and
        /// DocumentOperatorUndoRedoService ignores events that carry it.
        /// </summary>
        public bool IsFromUndoRedo
        {
            get => _isFromUndoRedo;
            set => _isFromUndoRedo = value;
        }

        public ISegment ChangedSegment
        {
            get => _changedSegment;
            set => _changedSegment = value;
        }

        public PropertyType ChangedProperty
        {
            get => _changedProperty;
            set => _changedProperty = value;
        }
    }
}
