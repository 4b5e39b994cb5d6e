// Stand-in for the Windows Runtime ink analysis API (Windows.UI.Input.Inking.Analysis), an operating-system
// shape recogniser that cannot be had here. It holds only the members Sytazo.Paint's InkRecognizerHelper and
// FastCreateShapeInkRecognizerMode use. It recognises nothing: after AnalyzeAsync the analysis root has no
// drawing nodes, so no shape is created and the stroke stays ink.
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Input.Inking.Analysis;

namespace Windows.Foundation
{
    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }
    }

    public struct Rect
    {
        public double Left { get; set; }

        public double Top { get; set; }

        public double Right { get; set; }

        public double Bottom { get; set; }
    }
}

namespace Windows.UI.Input.Inking
{
    public class InkStroke
    {
        private static uint _lastId;

        internal InkStroke()
        {
            Id = ++_lastId;
        }

        public uint Id { get; }
    }

    public class InkStrokeBuilder
    {
        public InkStroke CreateStroke(IEnumerable<Point> points) => new InkStroke();
    }
}

namespace Windows.UI.Input.Inking.Analysis
{
    public enum InkAnalysisStrokeKind
    {
        Drawing = 2,
    }

    public enum InkAnalysisNodeKind
    {
        InkDrawing = 7,
    }

    public enum InkAnalysisDrawingKind
    {
        Drawing = 0,
        Circle = 1,
        Ellipse = 2,
        Triangle = 3,
        IsoscelesTriangle = 4,
        EquilateralTriangle = 5,
        RightTriangle = 6,
        Quadrilateral = 7,
        Rectangle = 8,
        Square = 9,
        Diamond = 10,
        Trapezoid = 11,
        Parallelogram = 12,
        Pentagon = 13,
        Hexagon = 14,
    }

    public interface IInkAnalysisNode
    {
        Rect BoundingRect { get; }

        IReadOnlyList<IInkAnalysisNode> FindNodes(InkAnalysisNodeKind nodeKind);
    }

    public class InkAnalysisRoot : IInkAnalysisNode
    {
        public Rect BoundingRect { get; } = new Rect();

        /// <summary>Nothing was recognised, so there are no nodes under the root.</summary>
        public IReadOnlyList<IInkAnalysisNode> FindNodes(InkAnalysisNodeKind nodeKind) => new IInkAnalysisNode[0];
    }

    public class InkAnalysisInkDrawing : IInkAnalysisNode
    {
        public InkAnalysisDrawingKind DrawingKind { get; }

        public IReadOnlyList<Point> Points { get; } = new Point[0];

        public Rect BoundingRect { get; } = new Rect();

        public IReadOnlyList<IInkAnalysisNode> FindNodes(InkAnalysisNodeKind nodeKind) => new IInkAnalysisNode[0];
    }

    public class InkAnalysisResult
    {
    }

    public class InkAnalyzer
    {
        public InkAnalysisRoot AnalysisRoot { get; } = new InkAnalysisRoot();

        public void AddDataForStroke(Windows.UI.Input.Inking.InkStroke stroke)
        {
        }

        public void SetStrokeDataKind(uint strokeId, InkAnalysisStrokeKind strokeKind)
        {
        }

        public Task<InkAnalysisResult> AnalyzeAsync() => Task.FromResult(new InkAnalysisResult());
    }
}
