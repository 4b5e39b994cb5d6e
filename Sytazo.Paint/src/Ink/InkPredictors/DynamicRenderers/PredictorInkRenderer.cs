/*
 * Renders stylus packets as stroke visuals, with extra steps when the tip builder supports
 * prediction. It tells such a builder whether the pen has lifted and seeds its predictor on the
 * stroke's first packet. Every point goes to the tip builder. Each non-null collection it returns
 * becomes a StrokeVisual that is added, recorded and redrawn, and the tip is redrawn at the end.
 */
using static Sytazo.Paint.Inks.DynamicRenderer;
using Sytazo.Paint.Inks.Visual_;
using Prediction;
using System.Windows.Input;

namespace Sytazo.Paint.Ink.InkPredictors.DynamicRenderers
{
    internal class PredictorInkRenderer : InkRenderer
    {
        protected override void OnRenderPackets(StylusPointCollectionInfo stylusPointCollectionInfo,
            bool isStartPoint = false)
        {
            var strokeInfo = stylusPointCollectionInfo.StrokeInfo;
            var inkRenderInfo = strokeInfo.InkRenderInfo;

            if (inkRenderInfo.StrokeTipBuilder is IPredictorInkStrokeTipBuilder predictorInkStrokeTipBuilder)
            {
                // Set before the points are added, so the last point of the lift packet goes to
                // onPointEnd instead of onPointMove.
                predictorInkStrokeTipBuilder.IsUpPoint = strokeInfo.SeenUp;
                if (isStartPoint)
                {
                    predictorInkStrokeTipBuilder.InitPredictorStart(stylusPointCollectionInfo);
                }
            }

            // Create stroke visual from points
            var index = 1;
            foreach (StylusPoint stylusPoint in stylusPointCollectionInfo.StylusPlugInCollection)
            {
                var time = -1;
                // Only the last point of a later packet carries the timestamp. With 3 points,
                // indexes 1 and 2 get -1 and index 3 gets the packet time. A start packet passes
                // -1 throughout, because InitPredictorStart already fed the predictor.
                if (!isStartPoint && index == stylusPointCollectionInfo.StylusPlugInCollection.Count)
                {
                    time = stylusPointCollectionInfo.Timestamp;
                }

                var tipStroke = inkRenderInfo.StrokeTipBuilder.AddPoint(stylusPoint, time);
                if (tipStroke != null)
                {
                    var strokeVisual = new StrokeVisual(
                        strokeInfo.FillSolidColorBrush,
                        strokeInfo.DrawingAttributes,
                        tipStroke);

                    inkRenderInfo.ContainerVisual.Children.Add(strokeVisual);
                    inkRenderInfo.StrokeVisualList.AddLast(strokeVisual);

                    // Refresh the render visuals
                    strokeVisual.Redraw();
                }

                index++;
            }

            inkRenderInfo.StrokeTipBuilder.Redraw();
        }
    }
}
