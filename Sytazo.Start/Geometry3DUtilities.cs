/*
 * Each menu entry's action inserts a new solid of that type into the board through BoardTools.
 * Choosing the same entry twice inserts two separate elements.
 */
using System;
using Sytazo.EasiNote.Foundation.Attributes;
using Sytazo.EasiNote.Foundation.Interface;
using Sytazo.Paint.Features.Elements.Geometry3D;

namespace Sytazo.Start
{
    /// <summary>
    /// "3D": a menu of Sytazo.Paint's solids.
    /// </summary>
    [UtilitiesExport(typeof(Geometry3DUtilities), Type = UtilitiesType.Painting)]
    public class Geometry3DUtilities : UtilitiesBase
    {
        protected override void OnStartUp()
        {
            // The element is created inside the lambda, so no solid exists until its entry is
            // chosen.
            BoardTools.ShowMenu(new (string, Action)[]
            {
                (nameof(CubeElement), () => BoardTools.Insert(new CubeElement())),
                (nameof(CylinderElement), () => BoardTools.Insert(new CylinderElement())),
                (nameof(ConeElement), () => BoardTools.Insert(new ConeElement())),
                (nameof(PrismElement), () => BoardTools.Insert(new PrismElement())),
                (nameof(PyramidElement), () => BoardTools.Insert(new PyramidElement())),
            });
        }
    }
}
