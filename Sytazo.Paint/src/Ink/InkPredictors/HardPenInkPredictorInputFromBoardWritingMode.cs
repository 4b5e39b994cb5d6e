/*
 * Hard-pen board writing mode that swaps in the predictor-enabled dynamic renderer, built with the
 * board's InkPredictorBoardSettings.
 */
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Inks;
using Sytazo.Paint.Settings;
using Sytazo.Paint.Ink.InkPredictors.DynamicRenderers;

namespace Sytazo.Paint.Ink.InkPredictors
{
    public class HardPenInkPredictorInputFromBoardWritingMode : HardPenInputFromBoardWritingMode
    {
        /// <summary>
        /// 获取动态渲染器
        /// </summary>
        protected override HardPenInputFromBoardDynamicRenderer
            GetDynamicRenderer(InkCanvas inkCanvas)
        {
            // The settings are read from the board each time a renderer is created and passed to
            // its constructor.
            var inkPredictorBoardSettings = GetBoard().GetSettings<InkPredictorBoardSettings>();
            return new HardPenInkPredictorInputFromBoardDynamicRenderer(inkCanvas, inkPredictorBoardSettings);
        }
    }
}
