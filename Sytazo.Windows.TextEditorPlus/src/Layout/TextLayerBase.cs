/*
 * Base layer that holds line visuals as its WPF visual children. LayoutLineVisuals detaches every
 * listed visual that is not alive in the new layout, empties the list, and asks each line to
 * re-arrange; subclasses then refill Visuals and attach the new lines.
 */
using System.Collections.Generic;
using System.Linq;
using Sytazo.Windows.TextEditorPlus.Render;
using Sytazo.Windows.TextEditorPlus.Utils;

namespace Sytazo.Windows.TextEditorPlus.Layout
{
    internal class TextLayerBase : Layer
    {
        internal TextLayerBase(KnownLayer knownLayer) : base(knownLayer)
        {
        }

        protected readonly List<LineVisualBase> Visuals = new List<LineVisualBase>();

        /// <summary>
        /// Both the child count and GetVisualChild read Visuals, so the list must match the
        /// attached children.
        /// </summary>
        protected override int VisualChildrenCount => Visuals.Count;

        public virtual void LayoutLineVisuals(List<ParagraphLayoutData> paragraphLayoutData, double editorWidth)
        {
            TextTracer.Debug("清空和移除旧文本行", new[] { "文本渲染" });
            // Collects the lines marked alive; old visuals not among them are removed as visual
            // children.
            var isAliveVisuals = paragraphLayoutData
                .SelectMany(x => x.Lines.Where(line => line.IsAlive))
                .ToList();

            Visuals
                .Where(x => !isAliveVisuals.Contains(x))
                .ToList()
                .ForEach(RemoveVisualChild);

            // Alive lines are cleared from the list too but stay attached; a subclass re-adds them
            // to Visuals without attaching them again, as VerticalTextLayer does.
            Visuals.Clear();

            paragraphLayoutData.ForEach(data =>
            {
                data.Lines.ForEach(line =>
                {
                    // 刷新渲染
                    line.InvalidateArrange();
                });
            });
        }

        protected override System.Windows.Media.Visual GetVisualChild(int index)
        {
            return Visuals[index];
        }

        internal void UpdateCacheMode(System.Windows.Media.CacheMode cacheMode)
        {
            CacheMode = cacheMode;

            // The mode is applied to the layer and to each current line visual.
            Visuals.ForEach(x => x.CacheMode = cacheMode);
        }
    }
}
