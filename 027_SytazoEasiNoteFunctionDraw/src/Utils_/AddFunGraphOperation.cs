using System.Collections.Generic;
using System.Windows.Shapes;
using Sytazo.Documents;

namespace Sytazo.EasiNote.FunctionDraw.Utils_
{
    /// <summary>
    /// 添加了Graph的操作
    /// </summary>
    public class AddFunGraphOperation : IOperation
    {
        private readonly MathCoordinateControl _mathCoordinateControl;

        private readonly string _inputExpress;

        /// <summary>
        /// The expression is the only key: Redo draws it again, and Undo removes the shapes stored
        /// under that text.
        /// </summary>
        public AddFunGraphOperation(MathCoordinateControl mathCoordinateControl, string inputExpress)
        {
            _mathCoordinateControl = mathCoordinateControl;
            _inputExpress = inputExpress;
        }

        public void Redo()
        {
            _mathCoordinateControl.AddGraph(_inputExpress);
        }

        public void Undo()
        {
            _mathCoordinateControl.ClearShape(_inputExpress);
        }
    }

    /// <summary>
    /// Undo redraws each graph from its expression key and does not reuse the stored paths. Graphs
    /// come back in the dictionary's enumeration order.
    /// </summary>
    public class ClearAllFunGraphOperation : IOperation
    {
        private readonly MathCoordinateControl _mathCoordinateControl;

        private readonly Dictionary<string,List<Path>> _pathListCollection;

        public ClearAllFunGraphOperation(MathCoordinateControl mathCoordinateControl, Dictionary<string, List<Path>> pathListCollection)
        {
            _mathCoordinateControl = mathCoordinateControl;
            _pathListCollection = pathListCollection;
        }

        public void Redo()
        {
            _mathCoordinateControl.ClearShapesSmartly();
        }

        public void Undo()
        {
            foreach (var s in _pathListCollection.Keys)
            {
                _mathCoordinateControl.AddGraph(s);
            }
        }
    }
}
