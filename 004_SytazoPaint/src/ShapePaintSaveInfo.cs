/*
 * Declares the saved form of a shape's paint under the "ShapePaint" contract: the painted geometry
 * as a string, its transform matrix and its fill brush.
 */
using Sytazo.Paint.Shapes;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Brush = Sytazo.Storage.Standard.Brush;

namespace Sytazo.Paint
{
    [SaveInfoContract("ShapePaint", Description = "填充信息")]
    public class ShapePaintSaveInfo : SaveInfo
    {
        [SaveInfoMember("Geometry", Description = "填充的内容")]
        public string Geometry { get; set; }

        [SaveInfoMember("Transform", Description = "填充的Transform")]
        public Matrix Transform { get; set; }

        [SaveInfoMember("Fill", Description = "填充颜色")]
        public Brush Fill { get; set; }
    }
}
