/*
 * Configures the selection box: a factory that produces the drag mode operation, and a
 * manipulation flag that starts as true.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using System;

namespace Sytazo.Paint.Features.Settings {
    public class SelectionBoxBoardSetting : BoardSettings {
        public Func<IModeDragOperation> DragModeOperationCreator {
            get => _dragModeOperationCreator;
            set => _dragModeOperationCreator = value;
        }

        public bool EnableManipulation {
            get => _enableManipulation;
            set => _enableManipulation = value;
        }

        /// <summary>
        /// The default factory builds a new DisplayDragElementModeOperation, passing false, every
        /// time it is invoked.
        /// </summary>
        private Func<IModeDragOperation> _dragModeOperationCreator = () => new DisplayDragElementModeOperation(false);
        private bool _enableManipulation = true;
    }
}
