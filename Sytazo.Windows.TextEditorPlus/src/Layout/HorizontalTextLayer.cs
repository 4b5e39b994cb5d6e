/*
 * Places horizontal text-line visuals for each paragraph. Lines are stacked top to bottom below
 * the paragraph's VisualTop, with a ParagraphBefore gap before every paragraph except the first.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Sytazo.ComponentModel;
using Sytazo.Windows.TextEditorPlus.Render;
using Sytazo.Windows.TextEditorPlus.Utils;

namespace Sytazo.Windows.TextEditorPlus.Layout
{
  internal class HorizontalTextLayer : TextLayerBase
  {
    internal HorizontalTextLayer() : base(KnownLayer.Text)
    {
    }

    public override void LayoutLineVisuals(List<ParagraphLayoutData> paragraphLayoutDatas, double editorWidth)
    {
      TextTracer.Debug("对文本行进行渲染布局", "文本渲染");
      // The base layout runs first, and then every line is added back into Visuals below.
      base.LayoutLineVisuals(paragraphLayoutDatas, editorWidth);

      TextTracer.Debug("将文本行加入视觉树", "文本渲染");
      for (var i = 0; i < paragraphLayoutDatas.Count; i++)
      {
        // Example: VisualTop 100, ParagraphBefore 10 and two lines of height 20 give line tops at
        // 110 and 130. The first paragraph gets no gap.
        var paragraphBefore = i == 0 ? 0.0 : paragraphLayoutDatas[i].ParagraphBefore;
        var lineVisualsTop = 0.0;
        foreach (var line in paragraphLayoutDatas[i].Lines)
        {
          // Lines that are not alive are new and must join the visual tree. Disposed lines throw
          // only when debugging and are otherwise left out of Visuals.
          if (!line.IsAlive)
          {
            if (line.IsDisposed)
            {
              if (DebuggingProperties.IsDebug)
                throw new ArgumentException("不能传入被释放的 Line 文本行，仅调试下抛出，请找张三");
              // 非 Debug 状态，不用考虑，本身加入失败也没事不加就行
              continue;
            }

            AddVisualChild(line);
          }

          Visuals.Add(line);
          // 从布局数据中获取各行数据的开始偏移
          line.Arrange
          (
            new
            (
              new Point(line.StartArrangeOffset, paragraphLayoutDatas[i].VisualTop + lineVisualsTop + paragraphBefore),
              new Size()
            )
          );
          lineVisualsTop += line.Height;
        }
      }
    }
  }
}
