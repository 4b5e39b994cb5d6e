/*
 * Element extension that carries an optional hyperlink and copies it into and out of the element's
 * ElementSaveInfo on save and load. Attaching and detaching need no work.
 */
using Sytazo.Storage;

namespace Sytazo.Paint
{
    /// <summary>
    /// 元素插入超链接扩展
    /// </summary>
    public class ElementHyperlinkExtension : IExtension<Element>, IExtensionSavable<ElementSaveInfo>
    {
        /// <summary>
        /// 超链接
        /// </summary>
        public Storage.Standard.Hyperlink Hyperlink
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
            // Null is written too when no hyperlink is set.
            saveInfo.ElementHyperlink = Hyperlink;
        }

        public void SetSaveInfo(ElementSaveInfo saveInfo)
        {
            Hyperlink = saveInfo.ElementHyperlink;
        }
    }
}
