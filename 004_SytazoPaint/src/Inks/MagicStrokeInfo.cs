/*
 * Pairs an InkType with a CLR Type; both are set by the constructor and stay publicly settable.
 */
using System;
using System.Windows;
using Sytazo.Reflection;

namespace Sytazo.Paint.Inks
{
    public class MagicStrokeInfo
    {
        public System.Type Type { get; set; }
        public InkType StrokeType { get; set; }

        public MagicStrokeInfo(InkType strokeType, System.Type type)
        {
            StrokeType = strokeType;
            Type = type;
        }
    }
}
