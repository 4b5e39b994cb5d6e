/*
 * Fulfils IElementAnimationProvider by forwarding to the ElementExtensions methods, so both calls
 * act on the list in the element's ElementAnimationExtension.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations;

public class ElementAnimationProvider : IElementAnimationProvider
{
    public void AddAnimations(Element element, IEnumerable<IAnimation> animations)
    {
        element.AddAnimations(animations);
    }

    public ObservableCollection<IAnimation> GetAnimations(Element element)
    {
        return element.GetAnimations();
    }
}
