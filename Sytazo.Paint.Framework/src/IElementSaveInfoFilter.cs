/*
 * Hooks around reading and applying an element's save record. The after-read and before-apply
 * hooks take it by ref, so a filter can swap the record.
 */
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Framework
{
    public interface IElementSaveInfoFilter
    {
        void BeforeGetElementSaveInfo(Element element);

        void AfterGetElementSaveInfo(Element element, ref ElementSaveInfo saveInfo);

        void BeforeSetElementSaveInfo(Element element, ref ElementSaveInfo saveInfo);

        void AfterSetElementSaveInfo(Element element, ElementSaveInfo saveInfo);
    }
}
