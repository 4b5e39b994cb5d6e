/*
 * Turns one stroke's points into shape recognition results with the Windows ink analyzer. The
 * points are converted to Windows.Foundation points and built into a single stroke, which is then
 * analyzed as a drawing. Each recognized drawing node is converted back to WPF types.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Windows.UI.Input.Inking;
using Windows.UI.Input.Inking.Analysis;
using FoundationPoint = Windows.Foundation.Point;
using InkStroke = Windows.UI.Input.Inking.InkStroke;

namespace Sytazo.Paint.Inks.InkRecognizerWinRT;

public static class InkRecognizerHelper
{
    public static async Task<IList<InkAnalysisContext>> RecognizeAsync(IList<Point> strokePoints)
    {
        var windowsPoints = strokePoints.Select(x => new FoundationPoint(x.X, x.Y)).ToList();
        // Fewer than three points returns null, not an empty list, so callers must handle null.
        if (strokePoints.Count < 3)
        {
            return null;
        }
        var inkStroke = new InkStrokeBuilder().CreateStroke(windowsPoints);
        var inkAnalyzer = new InkAnalyzer();
        inkAnalyzer.AddDataForStroke(inkStroke);
        // Forces the stroke to be treated as a drawing rather than handwriting.
        inkAnalyzer.SetStrokeDataKind(inkStroke.Id, InkAnalysisStrokeKind.Drawing);
        await inkAnalyzer.AnalyzeAsync();
        var ret = new List<InkAnalysisContext>();
        foreach (var node in inkAnalyzer.AnalysisRoot.FindNodes(InkAnalysisNodeKind.InkDrawing))
        {
            // Nodes found under the InkDrawing kind that are not InkAnalysisInkDrawing are
            // skipped.
            if (node is not InkAnalysisInkDrawing drawing)
            {
                continue;
            }

            var kind = drawing.DrawingKind;
            var points = drawing.Points.Select(p => new System.Windows.Point(p.X, p.Y)).ToList();
            var rect = node.BoundingRect;
            var boundingRect = new Rect(new System.Windows.Point(rect.Left, rect.Top), new System.Windows.Point(rect.Right, rect.Bottom));
            ret.Add(new(kind, boundingRect, points));
        }

        return ret;
    }
}
