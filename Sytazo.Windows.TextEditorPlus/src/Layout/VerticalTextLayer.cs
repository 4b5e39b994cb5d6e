/*
 * Text layer for vertical layout: after the base pass, it places each paragraph's lines from right
 * to left, starting at editorWidth minus the paragraph's VisualTop. Lines that are not alive are
 * attached as new visual children, while alive ones are already attached and are only re-added to
 * Visuals.
 */
using System.Windows;
using Sytazo.Windows.TextEditorPlus.Render;

namespace Sytazo.Windows.TextEditorPlus.Layout
{
    internal class VerticalTextLayer : TextLayerBase
    {
        internal VerticalTextLayer() : base(KnownLayer.Text)
        {
        }

        public override void LayoutLineVisuals(System.Collections.Generic.List<ParagraphLayoutData> paragraphLayoutDatas, double editorWidth)
        {
            base.LayoutLineVisuals(paragraphLayoutDatas, editorWidth);

            foreach (ParagraphLayoutData data in paragraphLayoutDatas)
            {
                double cacheWidth = 0;
                double unusedWidth = editorWidth - data.VisualTop;

                foreach (LineVisualBase line in data.Lines)
                {
                    if (!line.IsAlive)
                    {
                        AddVisualChild(line);
                    }

                    Visuals.Add(line);
                    // Example: with editorWidth 500, VisualTop 20 and line widths 30 then 40, the
                    // first line lands at x = 450 and the second at x = 410, with
                    // StartArrangeOffset as y.
                    line.Arrange(new Rect(new Point(unusedWidth - line.Width - cacheWidth, line.StartArrangeOffset), new Size()));
                    cacheWidth += line.Width;
                }
            }
        }
    }
}
