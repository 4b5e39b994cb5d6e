/*
 * Builds a hard-pen renderer for board input that adds ink prediction: the settings given to the
 * constructor supply the predict duration for each stroke's tip builder, and the renderer it
 * creates feeds that builder start packets and timestamps.
 */
using static Sytazo.Paint.Inks.DynamicRenderer;
using Sytazo.Paint.Settings;
using Sytazo.Paint.Inks;

namespace Sytazo.Paint.Ink.InkPredictors.DynamicRenderers
{
    public class HardPenInkPredictorInputFromBoardDynamicRenderer : HardPenInputFromBoardDynamicRenderer
    {
        private readonly InkPredictorBoardSettings _inkPredictorBoardSettings;

        /// <inheritdoc />
        public HardPenInkPredictorInputFromBoardDynamicRenderer(InkCanvas inkCanvas,
            InkPredictorBoardSettings inkPredictorBoardSettings) : base(inkCanvas)
        {
            this._inkPredictorBoardSettings = inkPredictorBoardSettings;
        }

        public override InkStrokeTipBuilder GetInkStrokeTipBuilder()
        {
            // The predict duration is read once per builder, so a later change in settings applies
            // from the next builder.
            return new HardPenPredictorInkStrokeTipBuilder(InkPredictorBoardSettings.PredictDuration);
        }

        /// <summary>
        /// PredictorInkRenderer calls InitPredictorStart on the start packet before any timestamped
        /// point reaches the builder.
        /// </summary>
        protected override InkRenderer CreateInkRenderer()
        {
            return new PredictorInkRenderer();
        }

        public InkPredictorBoardSettings InkPredictorBoardSettings => this._inkPredictorBoardSettings;
    }
}
