/*
 * Wires ink prediction into the soft-pen board renderer by overriding two of its factory methods:
 * stroke tips come from a SoftPenPredictorInkStrokeTipBuilder and drawing goes through a
 * PredictorInkRenderer. The settings object is kept from construction and consulted whenever a tip
 * builder is made.
 */
using Sytazo.Paint.Inks;
using static Sytazo.Paint.Inks.DynamicRenderer;
using Sytazo.Paint.Settings;

namespace Sytazo.Paint.Ink.InkPredictors.DynamicRenderers
{
    public class SoftPenInkPredictorInputFromBoardDynamicRenderer : SoftPenInputFromBoardDynamicRenderer
    {
        private readonly InkPredictorBoardSettings _inkPredictorBoardSettings;

        public SoftPenInkPredictorInputFromBoardDynamicRenderer(InkCanvas inkCanvas, InkPredictorBoardSettings inkPredictorBoardSettings) : base(inkCanvas)
        {
            _inkPredictorBoardSettings = inkPredictorBoardSettings;
        }

        /// <summary>
        /// Each call makes a new builder with its own predictor, and PredictDuration is read at
        /// that moment.
        /// </summary>
        public override InkStrokeTipBuilder GetInkStrokeTipBuilder()
        {
            return new SoftPenPredictorInkStrokeTipBuilder(InkPredictorBoardSettings.PredictDuration);
        }

        protected override InkRenderer CreateInkRenderer()
        {
            return new PredictorInkRenderer();
        }


        public InkPredictorBoardSettings InkPredictorBoardSettings => _inkPredictorBoardSettings;
    }
}
