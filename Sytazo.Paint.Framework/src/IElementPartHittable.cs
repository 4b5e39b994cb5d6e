/*
 * Takes a list of hit objects and exposes a settable hit object.
 */
using System.Collections.Generic;

namespace Sytazo.Paint.Framework
{
    public interface IElementPartHittable
    {
        void HitPart(List<object> hittedObjects);
        object HittedObject { get; set; }
    }
}
