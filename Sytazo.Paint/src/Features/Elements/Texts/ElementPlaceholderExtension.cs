/*
 * Element extension that carries optional placeholder save info and moves it in and out of the
 * element's save info. Saving adds the info only when it is present. Loading takes the first
 * placeholder entry, or null when there is none, so loading also clears a previous value. IsMatch
 * reports whether save info contains placeholder data.
 */
namespace Sytazo.Paint.Features.Elements.Texts;

using System.Linq;
using Sytazo.Paint.Features.Storage;
using Sytazo.Paint.Features.Storage.Extensions;
using Sytazo.Paint.Framework;
using Sytazo.Storage;

public class ElementPlaceholderExtension : IExtension<Element>, IMatchExtension
{
    private ElementPlaceholderSaveInfo? _placeholder = null;


    public ElementPlaceholderSaveInfo? Placeholder
    {
        get { return this._placeholder; }
        set { this._placeholder = value; }
    }

    public void Attached(Element owner)
    {
    }

    public void Detached(Element owner)
    {
    }

    public void GetSaveInfo(ref ElementSaveInfo saveInfo)
    {
        if (Placeholder != null)
        {
            saveInfo.Extensions.Add(Placeholder);
        }
    }

    public void SetSaveInfo(ElementSaveInfo saveInfo)
    {
        // Overwrites unconditionally, so save info without a placeholder entry sets Placeholder
        // back to null.
        Placeholder = saveInfo.Extensions.OfType<ElementPlaceholderSaveInfo>().FirstOrDefault();
    }

    public bool IsMatch(SaveInfo saveInfo)
    {
        return saveInfo.GetExtension<ElementPlaceholderSaveInfo>() != null;
    }
}
