/*
 * Undo and redo steps for the coordinate control. Adding a graph is replayed from its expression
 * text and undone by clearing that expression's shape. Clearing everything is undone by re-adding
 * one graph for each key of the saved dictionary.
 */
using System.Collections.Generic;
using System.Windows.Shapes;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.EasiNote.FunctionDraw.Utils_
{
    /// <summary>
    /// 添加了Graph的操作
    /// </summary>
    public class AddFunGraphOperation : ElementOperationBase
    {
        private readonly MathCoordinateControl _mathCoordinateControl;

        private readonly string _inputExpress;

        public AddFunGraphOperation(MathCoordinateControl mathCoordinateControl, string inputExpress) : base(mathCoordinateControl)
        {
            _mathCoordinateControl = mathCoordinateControl;
            _inputExpress = inputExpress;
        }

        protected override void OnRedo()
        {
            _mathCoordinateControl.AddGraph(_inputExpress);
        }

        protected override void OnUndo()
        {
            _mathCoordinateControl.ClearShape(_inputExpress);
        }
    }

    public class ClearAllFunGraphOperation : ElementOperationBase
    {
        private readonly MathCoordinateControl _mathCoordinateControl;

        /// <summary>
        /// Holds the dictionary reference it was given, so later changes the caller makes to that
        /// dictionary also change what undo restores.
        /// </summary>
        private readonly Dictionary<string,List<Path>> _pathListCollection;

        public ClearAllFunGraphOperation(MathCoordinateControl mathCoordinateControl, Dictionary<string, List<Path>> pathListCollection) : base(mathCoordinateControl)
        {
            _mathCoordinateControl = mathCoordinateControl;
            _pathListCollection = pathListCollection;
        }

        protected override void OnRedo()
        {
            _mathCoordinateControl.ClearShapesSmartly();
        }

        protected override void OnUndo()
        {
            // Graphs are rebuilt from each expression key through AddGraph; the stored Path lists
            // are not reused.
            foreach (var s in _pathListCollection.Keys)
            {
                _mathCoordinateControl.AddGraph(s);
            }
        }
    }
}
