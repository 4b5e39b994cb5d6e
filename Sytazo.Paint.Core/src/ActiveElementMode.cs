/*
 * Mode that toggles IsActive on the active elements of the current slide. Switching on sets it to
 * true for each matching element, and switching off sets it to false. The generic subclass narrows
 * both the toggled set and IsResposibleFor to elements of type T.
 */
using System.Linq;

namespace Sytazo.Paint
{
    /// <summary>
    /// ActiveElement 管理模式。可以设置 IsActive 属性。
    /// 模式开关的时候，自动激活/关闭当前 Slide 上所有的 IActiveElement。
    /// </summary>
    public class ActiveElementMode : Mode
    {
        /// <summary>
        /// The base mode claims every active element. The generic subclass overrides this to match
        /// only T.
        /// </summary>
        public virtual bool IsResposibleFor(IActiveElement element)
        {
            return true;
        }

        protected override void OnSwitchOn()
        {
            SetElementsIsActivePropertyTo(true);
        }

        protected override void OnSwitchOff()
        {
            SetElementsIsActivePropertyTo(false);
        }

        protected virtual void SetElementsIsActivePropertyTo(bool value)
        {
            foreach (var element in CurrentSlide.Elements.OfType<IActiveElement>())
            {
                element.IsActive = value;
            }
        }
    }

    public class ActiveElementMode<T> : ActiveElementMode where T : class, IActiveElement
    {
        protected override void SetElementsIsActivePropertyTo(bool value)
        {
            foreach (var element in CurrentSlide.Elements.OfType<T>())
            {
                element.IsActive = value;
            }
        }

        public override bool IsResposibleFor(IActiveElement element)
        {
            return element is T;
        }
    }
}
