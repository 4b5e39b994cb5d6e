/*
 * Element extension holding the element's placeholder save info. It is copied into
 * ElementSaveInfo.Placeholder on save and restored from it on load, and attach and detach do
 * nothing.
 */
using Sytazo.Storage;

namespace Sytazo.Paint
{
    public class ElementPlaceholderExtension : IExtension<Element>, IExtensionSavable<ElementSaveInfo>
    {
        public ElementPlaceholderSaveInfo Placeholder
        {
            get; set;
        }

        public void Attached(Element owner)
        {
            //ignored
        }

        public void Detached(Element owner)
        {
            //ignored
        }

        public void GetSaveInfo(ref ElementSaveInfo saveInfo)
        {
            saveInfo.Placeholder = Placeholder;
        }

        public void SetSaveInfo(ElementSaveInfo saveInfo)
        {
            Placeholder = saveInfo.Placeholder;
        }
    }
}
