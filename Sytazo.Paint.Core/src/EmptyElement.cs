/*
 * Placeholder element that draws nothing: it keeps whatever SaveInfo it is given, returns it
 * unchanged when saved, and ignores transforms.
 */
using Sytazo.Windows.Controls;
using Sytazo.Windows.Storage;
namespace Sytazo.Paint
{
    public class EmptyElement : IElement
    {
        public EmptyElement()
        {
            Extensions = new ExtensionCollection<IElement>(this);
        }
        public ExtensionCollection<IElement> Extensions { get; set; }
        public SaveInfo SaveInfo { get; set; }
        public SaveInfo GetObjectData()
        {
            return SaveInfo;
        }
        public void SetObjectData(SaveInfo info)
        {
            SaveInfo = info;
        }
        /// <summary>
        /// Has no body, so a transform leaves this element exactly as it was.
        /// </summary>
        public void Transform(TransformDelta delta)
        {
        }
    }
}
