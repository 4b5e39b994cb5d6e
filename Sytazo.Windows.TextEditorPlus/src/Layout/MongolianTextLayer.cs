/*
 * Places Mongolian text-line visuals as columns: each line's x is the paragraph's VisualTop plus
 * the widths of the lines before it, and its y is the line's StartArrangeOffset.
 */
using System.Collections.Generic;
using System.Windows;
using Sytazo.Windows.TextEditorPlus.Render;

namespace Sytazo.Windows.TextEditorPlus.Layout
{
  internal class MongolianTextLayer : TextLayerBase
  {
    internal MongolianTextLayer() : base(KnownLayer.Text)
    {
    }

    public override void LayoutLineVisuals(List<ParagraphLayoutData> paragraphLayoutDatas, double renderWidth)
    {
      base.LayoutLineVisuals(paragraphLayoutDatas, renderWidth);
      foreach (var paragraphLayoutData in paragraphLayoutDatas)
      {
        var paragraphBefore = 0.0;
        var lineVisualsTop = paragraphLayoutData.VisualTop;
        foreach (var line in paragraphLayoutData.Lines)
        {
          if (!line.IsAlive)
          {
            // 如果 Visual 是新创建的则加入视觉树
            AddVisualChild(line);
          }

          Visuals.Add(line);
          // 布局
          line.Arrange(new Rect(new Point(lineVisualsTop + paragraphBefore, line.StartArrangeOffset), new Size()));
          paragraphBefore += line.Width;
        }
      }
    }
  }
}
