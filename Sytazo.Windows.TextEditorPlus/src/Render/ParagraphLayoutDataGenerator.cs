/*
 * Builds the layout data for one paragraph: its line visuals, spacing before and after, and marker
 * visual. It reuses cached line visuals for the lines before StartRedrawLineIndex. Cached lines
 * from that index on are disposed, and fresh ones are built from the paragraph's current line
 * render data. The result replaces the paragraph's entry in the mapping cache, so the next call
 * reuses it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Layout;
using Sytazo.Windows.TextEditorPlus.Utils;


namespace Sytazo.Windows.TextEditorPlus.Render;

/// <summary>
/// 段落可视化数据生成器
/// </summary>
internal static class ParagraphLayoutDataGenerator
{
    /// <summary>
    /// 段落可视化数据生成器的生成参数
    /// </summary>
    public struct GeneratorContext
    {
        private ParagraphBase _paragraph;
        /// <summary>
        /// This index marks the first line to rebuild. Lines before it are taken from the cache,
        /// and lines from it on are created anew.
        /// </summary>
        private int _startRedrawLineIndex;
        private ParagraphVisualMappingCache _paragraphVisualMappingCache;
        private ArrangingType _arrangingType;

        /// <summary>
        /// 段落
        /// </summary>
        public ParagraphBase Paragraph
        {
            readonly get => _paragraph;
            set => _paragraph = value;
        }

        /// <summary>
        /// 起始行号
        /// </summary>
        public int StartRedrawLineIndex
        {
            readonly get => _startRedrawLineIndex;
            set => _startRedrawLineIndex = value;
        }

        /// <summary>
        /// 段落可视化数据缓存
        /// </summary>
        public ParagraphVisualMappingCache ParagraphVisualMappingCache
        {
            readonly get => _paragraphVisualMappingCache;
            set => _paragraphVisualMappingCache = value;
        }

        /// <summary>
        /// 排列方式
        /// </summary>
        public ArrangingType ArrangingType
        {
            readonly get => _arrangingType;
            set => _arrangingType = value;
        }
    }

    /// <summary>
    /// 根据段落生成段落可视化数据
    /// </summary>
    /// <param name="context">生成器的生成参数</param>
    /// <returns>生成的段落可视化数据</returns>
    public static ParagraphLayoutData GenerateParagraphLayoutDataFromParagraph(GeneratorContext context)
    {
        var paragraph = context.Paragraph;
        var startRedrawLineIndex = context.StartRedrawLineIndex;
        var paragraphVisualMappingCache = context.ParagraphVisualMappingCache;

        var newLineVisualList = new List<LineVisualBase>(paragraph.LineRenderData.Count);
        if (paragraphVisualMappingCache.TryGetValue(paragraph, out var savedParagraphVisual))
        {
            var savedLineVisuals = savedParagraphVisual.Lines;
            for (var i = 0; i < savedLineVisuals.Count; i++)
            {
                if (i < startRedrawLineIndex)
                {
                    var savedLineVisual = savedLineVisuals[i];
                    newLineVisualList.Add(savedLineVisual);
                    // Reused visuals are flagged alive again, since they carry over into the new
                    // layout data.
                    savedLineVisual.IsAlive = true;
                }
                else
                {
                    savedLineVisuals[i].Dispose();
                }
            }
        }

        // 添加需要重绘的Line
        for (var i = startRedrawLineIndex; i < paragraph.LineRenderData.Count; i++)
        {
            // Without a cached entry, only lines from the start index on are created, so a caller
            // wanting every line must pass 0.
            var newLine = new LineVisualBase(paragraph.LineRenderData[i], context.ArrangingType);
            newLineVisualList.Add(newLine);
        }

        var paragraphLayoutData = new ParagraphLayoutData
        {
            Lines = newLineVisualList,
            ParagraphBefore = paragraph.TargetParagraphProperty.ParagraphBefore,
            ParagraphAfter = paragraph.TargetParagraphProperty.ParagraphAfter,
            MarkerVisual = paragraph.ParagraphTextBeforeData.MarkerCharVisual
        };
        // This overwrites the previous entry for the paragraph, whose discarded lines were already
        // disposed above.
        paragraphVisualMappingCache[paragraph] = paragraphLayoutData;

        return paragraphLayoutData;
    }
}
