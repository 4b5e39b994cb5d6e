using System;
using System.Linq;
using Sytazo.EasiNote.Foundation.Attributes;
using Sytazo.EasiNote.Foundation.Interface;
using Sytazo.Paint.Features.Elements.Shapes;

namespace Sytazo.Start
{
    /// <summary>
    /// "Shape": a menu of Sytazo.Paint's preset shapes, each a new ShapeElement of its type.
    /// </summary>
    [UtilitiesExport(typeof(ShapeUtilities), Type = UtilitiesType.Painting)]
    public class ShapeUtilities : UtilitiesBase
    {
        /// <summary>
        /// Not presets: ShapesFactory makes no shape for the unknown type and the Bezier lines, and the free line and
        /// free shape are made from the points the user draws.
        /// </summary>
        private static readonly ShapeType[] NotPresets =
        {
            ShapeType.UnKnown, ShapeType.FreeLine, ShapeType.FreeShape, ShapeType.BezierLine, ShapeType.BezierLineArrowEnd,
        };

        protected override void OnStartUp()
        {
            BoardTools.ShowMenu(Enum.GetValues(typeof(ShapeType)).Cast<ShapeType>().Except(NotPresets)
                .Select(type => (nameof(ShapeType) + "." + type, (Action)(() => BoardTools.Insert(new ShapeElement(type))))));
        }
    }
}
