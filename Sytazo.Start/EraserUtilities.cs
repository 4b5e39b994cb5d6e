using System;
using Sytazo.EasiNote.Foundation.Attributes;
using Sytazo.EasiNote.Foundation.Interface;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks;

namespace Sytazo.Start
{
    /// <summary>
    /// "Eraser": Sytazo.Paint's erasers for the main board: the area eraser, the one that erases whole strokes it sweeps over,
    /// and the one that erases the ink it selects.
    /// </summary>
    [UtilitiesExport(typeof(EraserUtilities), Type = UtilitiesType.Painting)]
    public class EraserUtilities : UtilitiesBase
    {
        private static readonly (string Key, Lazy<Mode> Mode)[] Erasers =
        {
            (nameof(EraserMode), new Lazy<Mode>(() => new EraserMode())),
            (nameof(LassoEraserMode), new Lazy<Mode>(() => new LassoEraserMode())),
            (nameof(SelectEraseMode), new Lazy<Mode>(() => new SelectEraseMode())),
        };

        protected override void OnStartUp()
        {
            BoardTools.ShowModes(Erasers);
        }
    }
}
