using System.Windows;

namespace Sytazo.Paint.Features.Elements.Shapes;

/// <summary>
/// The three points that give a straight line's direction: where it first started, and where
/// its visible part now starts and ends.
/// </summary>
internal readonly record struct LinePoints(Point OriginPoint, Point StartPoint, Point EndPoint);
