/*
 * Declares the saved form of an arrow under the "Arrow" contract, storing only its type.
 */
using Sytazo.Paint.Shapes;
using Sytazo.Storage;

namespace Sytazo.Paint
{
    [SaveInfoContract("Arrow")]
    public class ArrowSaveInfo:SaveInfo
    {
        [SaveInfoMember("Type", Description = "箭头类型")]
        public ArrowType Type { get; set; }
    }
}
