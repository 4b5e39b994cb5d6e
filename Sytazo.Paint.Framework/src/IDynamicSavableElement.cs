/*
 * Lets an element read its state as an ElementSaveInfo record and replace it from one.
 */
using JetBrains.Annotations;

namespace Sytazo.Paint.Framework
{
    public interface IDynamicSavableElement
    {
        void SetSaveInfo(ElementSaveInfo elementSaveInfo);

        ElementSaveInfo GetSaveInfo();
    }
}
