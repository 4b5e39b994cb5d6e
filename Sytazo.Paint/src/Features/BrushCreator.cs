/*
 * Obsolete forwarder to BrushStyleCreator.GetOrCreate. The Obsolete attribute passes true, so any
 * call fails to compile, and EditorBrowsable hides the type from completion lists.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;

namespace Sytazo.Paint.Features
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("请使用 BrushStyleCreator 代替，此方法将在 2019年10月25日 删除", true)]
    public static class BrushCreator
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("请使用 BrushStyleCreator.GetOrCreate 代替，此方法将在 2019年10月25日 删除", true)]
        public static Brush Create(BrushStyle style)
        {
            return BrushStyleCreator.GetOrCreate(style);
        }
    }
}
