/*
 * Declares the saved form of a line under the "Line" contract, holding optional arrow save infos
 * for its head and tail ends.
 */
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint
{
    [SaveInfoContract("Line")]
    public class LineSaveInfo : SaveInfo
    {

        [SaveInfoMember("HeadEnd", Description = "箭头前端")]
        public ArrowSaveInfo HeadEnd { get; set; }

        [SaveInfoMember("TailEnd", Description = "箭头末端")]
        public ArrowSaveInfo TailEnd { get; set; }
    }
}
