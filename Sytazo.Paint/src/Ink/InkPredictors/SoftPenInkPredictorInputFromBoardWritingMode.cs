/*
 * Soft-pen board writing mode that swaps in the predictor-enabled dynamic renderer, built with the
 * board's InkPredictorBoardSettings.
 */
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Inks;
using Sytazo.Paint.Settings;
using Sytazo.Paint.Ink.InkPredictors.DynamicRenderers;

namespace Sytazo.Paint.Ink.InkPredictors
{
    public class SoftPenInkPredictorInputFromBoardWritingMode : SoftPenInputFromBoardWritingMode

    {
        /// <summary>
        /// 获取动态渲染器
        /// </summary>
        protected override HardPenInputFromBoardDynamicRenderer
            GetDynamicRenderer(InkCanvas inkCanvas)
        {
            var inkPredictorBoardSettings = GetBoard().GetSettings<InkPredictorBoardSettings>();
            // The override's declared return type is HardPenInputFromBoardDynamicRenderer, yet the
            // soft-pen predictor renderer is returned.
            return new SoftPenInkPredictorInputFromBoardDynamicRenderer(inkCanvas, inkPredictorBoardSettings);
        }
    }
}
