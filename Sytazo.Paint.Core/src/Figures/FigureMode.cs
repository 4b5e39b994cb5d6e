/*
 * Implements a drawing mode that creates a figure of type TFigure for each pointer device. A press
 * creates a figure styled from the current State and shows it as a utility preview. Moves update
 * the drag's end point, and release removes the preview. The figure is committed to the slide,
 * selected and recorded for undo only if the drag spanned more than 5 units.
 */
using System;
using System.Collections.Generic;
using Sytazo.Algorithm.MathLibrary;
using Sytazo.Paint.Histories;

namespace Sytazo.Paint.Figures
{
    public class FigureMode<TFigure> : Mode2 where TFigure : FigureBase, new()
    {
        /// <summary>
        /// The builders are keyed by device id, so several devices, such as multiple touches, can
        /// each drag their own figure at the same time.
        /// </summary>
        protected readonly Dictionary<int, FigureBuilder> FigureBuilders = new Dictionary<int, FigureBuilder>();

        protected override void OnDeviceDown(DeviceEventArgs e)
        {
            // A second press from a device that already has a builder is ignored, which keeps one
            // figure per active device.
            if (FigureBuilders.ContainsKey(e.DeviceId)) return;

            // _figureBuilders里面没有才能添加
            var figure = new TFigure
            {
                ForegroundColor = State.FigureForeground, // foreground
                Thickness = State.FigureStrokeThickness, // thickness
            };
            // Only figures that implement IBackgroundColor receive the background colour.
            var background = figure as IBackgroundColor;
            if (background != null)
            {
                background.BackgroundColor = State.FigureBackground;
            }

            // Only StartPoint is set here, so nothing is drawn until the first move or release
            // supplies EndPoint.
            var figureBuilder = new FigureBuilder(figure) { StartPoint = e.Position };
            // The figure is added as a utility first, serving as a preview while dragging. It is
            // removed again on release.
            CurrentSlide.AddUtilities(figureBuilder.Figure);
            FigureBuilders.Add(e.DeviceId, figureBuilder);
        }

        protected override void OnDeviceMove(DeviceEventArgs e)
        {
            if (!FigureBuilders.ContainsKey(e.DeviceId)) return;

            FigureBuilders[e.DeviceId].EndPoint = e.Position;
        }

        protected override void OnDeviceUp(DeviceEventArgs e)
        {
            if (!FigureBuilders.ContainsKey(e.DeviceId)) return;

            var figureBuilder = FigureBuilders[e.DeviceId];
            figureBuilder.EndPoint = e.Position;
            var figure = figureBuilder.Figure;
            // The preview is removed whether or not the figure is kept.
            CurrentSlide.RemoveUtilities(figure);


            // 距离太小不添加
            if (figureBuilder.StartPoint != null && figureBuilder.EndPoint != null)
            {
                var distance = DistanceCompute.DistanceBetween(figureBuilder.StartPoint.Value, figureBuilder.EndPoint.Value);
                // For example, a start point of (0,0) and an end point of (3,4) give a distance of
                // 5, which is not greater than 5, so the figure is discarded.
                if (distance > 5)
                {
                    CurrentSlide.Add(figureBuilder.Figure);
                    CurrentSlide.Select(figureBuilder.Figure);
                    UndoRedo.Insert(new AddElementsOperation(CurrentSlide, figureBuilder.Figure, true));
                }
            }
            else
            {
                // On this path the exception leaves the device's entry in FigureBuilders, because
                // the Remove below is not reached.
                throw new ApplicationException($"FigureBuilder.StartPoint = {figureBuilder.StartPoint}, FigureBuilder.EndPoint = {figureBuilder.EndPoint}");
            }
            // Removing the entry lets the next press from the same device start a new figure.
            FigureBuilders.Remove(e.DeviceId);
        }
    }
}
