/*
 * Pen mode for the soft pen: each dynamic ink gets a fresh 32-digit hex id, which the finished Ink
 * takes on, and the Ink is then stored back on the dynamic ink.
 */
using System;
using System.Windows;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 软笔模式.
    /// </summary>
    public class SoftPenMode : PenMode
    {
        protected internal override void AddInkIntoSlide(DynamicInk dynamicInk)
        {
            var ink = (Ink) dynamicInk.AsStatic();
            ((IIdDefinition) ink).SetId(dynamicInk.InkId);
            CurrentSlide.Add(ink);
            dynamicInk.Ink = ink;

            InsertAddingOperation(ink);
        }

        protected override DynamicInk CreateDynamicInk()
        {
            return new SoftPenDynamicInk(CurrentSlide, State) { InkId = Guid.NewGuid().ToString("N") };
        }
    }
}
