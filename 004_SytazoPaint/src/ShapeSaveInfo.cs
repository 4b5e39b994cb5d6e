/*
 * Declares the saved form of a shape element under the "Shape" contract. It adds geometry,
 * brushes, line style, opacity, inline text, line ends, effects, control points and paints to the
 * common element fields.
 */
using System.Collections.Generic;
using Sytazo.Paint.Shapes;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint
{
    [SaveInfoContract(ShapeSaveInfo.SchemeName, Description = "形状")]
    public class ShapeSaveInfo : ElementSaveInfo
    {
        private const string SchemeName = "Shape";
        [SaveInfoMember("Geometry", IsRequired = true, Description = "形状Geometry")]
        public Geometry Geometry { get; set; }

        [SaveInfoMember("Background", Description = "背景")]
        public Brush Background { get; set; }

        [SaveInfoMember("Foreground", Description = "轮廓")]
        public Brush Foreground { get; set; }

        /// <summary>
        /// The thickness default is 2, and opacity below defaults to 1. Both are double literals,
        /// matching the property types.
        /// </summary>
        [SaveInfoMember("Thickness", Description = "轮廓粗细", DefaultValue = 2D)]
        public double Thickness { get; set; }

        [SaveInfoMember("LineType", Description = "线条类型")]
        public LineType LineType { get; set; }

        /// <summary>
        /// Stored under the name "Opacity", though the property is named ShapeOpacity.
        /// </summary>
        [SaveInfoMember("Opacity", Description = "透明度", DefaultValue = 1d)]
        public double ShapeOpacity { get; set; }

        [SaveInfoMember("InlineText", Description = "文本信息")]
        public TextSaveInfo TextInfo { get; set; }

        [SaveInfoMember("Line", Description = "线条信息")]
        public LineSaveInfo LineInfo { get; set; }

        /// <summary>
        /// Effects is a list of the base type and is marked complex, so subtypes such as
        /// MirrorSaveInfo can be held in it.
        /// </summary>
        [ComplexSaveInfo]
        [SaveInfoMember("Effects", Description = "特效")]
        public IList<EffectSaveInfo> Effects { get; set; }

        [SaveInfoMember("ControlPoints", Description = "贝塞尔手柄点")]
        public IList<int> ControlPoints { get; set; }

        /// <summary>
        /// Paints is the only member here flagged IsRuntime.
        /// </summary>
        [SaveInfoMember("Paints", IsRuntime = true, Description = "填充")]
        public IList<ShapePaintSaveInfo> Paints { get; set; }
    }
}
