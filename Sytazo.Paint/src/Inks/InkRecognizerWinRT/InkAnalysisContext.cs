/*
 * Immutable record pairing a recognized drawing's shape kind with its bounds and points.
 */
using System.Windows;
using Windows.UI.Input.Inking.Analysis;

namespace Sytazo.Paint.Inks.InkRecognizerWinRT;

public record InkAnalysisContext(InkAnalysisDrawingKind InkAnalysisDrawingKind, Rect BoundingRect, IList<Point> Point);
