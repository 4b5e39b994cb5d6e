/*
 * Holds one Hyperlink for an element and carries it through save data. Saving writes its text only
 * when that text is non-blank, leaving ElementHyperlink untouched otherwise. Loading rebuilds the
 * link, so null or blank saved text gives an empty link.
 */
using Sytazo.Paint.Framework;
using Sytazo.Storage;

namespace Sytazo.Paint {
    public class ElementHyperlinkExtension : IExtension<Element>, IExtensionSavable<ElementSaveInfo> {
        public Hyperlink Hyperlink { get; set; }

        public void Attached(Element owner) {
        }

        public void Detached(Element owner) {
        }

        public void GetSaveInfo(ref ElementSaveInfo saveInfo) {
            string hyperlink = Hyperlink.ToString();
            if (!string.IsNullOrWhiteSpace(hyperlink)) {
                saveInfo.ElementHyperlink = hyperlink;
            }
        }

        public void SetSaveInfo(ElementSaveInfo saveInfo) {
            Hyperlink = new Hyperlink(saveInfo.ElementHyperlink);
        }
    }
}
