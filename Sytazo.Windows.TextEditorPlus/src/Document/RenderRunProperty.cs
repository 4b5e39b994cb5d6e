/*
 * Builds a display copy of a run property. The source run's values are copied in, then hyperlink
 * colouring, effect opacity, fill brushes and run opacity are applied to the copy. Later changes
 * to the copy tell the source run to invalidate its render property.
 */
using System;
using System.Linq;
using Sytazo.Linq;
using Sytazo.Mathematics;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Utils;
using System.Windows;
using static Sytazo.Windows.TextEditorPlus.Utils.TextContext;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    ///     <see cref="RunProperty" /> 的渲染模式
    ///     当前 <see cref="RunProperty" /> 将完成以下工作
    ///     <see cref="RunProperty.Hyperlink" /> 的颜色渲染
    ///     <see cref="RunProperty.EffectsArgs" /> 中 <see cref="FillEffectArgs" /> 的 Fill 颜色渲染
    /// </summary>
    internal class RenderRunProperty : RunProperty
    {
        private readonly RunProperty _runProperty;

        public RenderRunProperty(RunProperty runProperty)
        {
            // Copying must come first because ToRenderRunProperty reads Opacity, EffectsArgs and
            // IsHyperlinkHit from this instance; the handler is attached last, so changes made
            // during construction don't reach it.
            CopyRunProperty(runProperty, this);
            ToRenderRunProperty(runProperty, this);
            _runProperty = runProperty;
            TextRunPropertyChanged += RenderRunProperty_TextRunPropertyChanged;
        }
        
        private RunProperty OwnerRunProperty => _runProperty;

        private void RenderRunProperty_TextRunPropertyChanged(object sender, EventArgs e)
        {
            OwnerRunProperty.InvalidateRenderRunProperty();
        }

        private static RenderRunProperty ToRenderRunProperty(RunProperty sourceProperty,
            RenderRunProperty renderRunProperty)
        {
            void ChangeOpacity(RunProperty rp)
            {
                // Nothing changes when both the run Opacity and the brush opacity are within 1e-05
                // of 1; otherwise a copy of the brush gets the run Opacity, replacing rather than
                // multiplying it: run 0.5 with brush 0.8 gives 0.5.
                if (Nearly.Equals(rp.Opacity, 1, 1e-05) && Nearly.Equals(rp.Foreground.Opacity, 1, 1e-05)) return;
                var newBrush = rp.Foreground.CloneCurrentValue();
                if (!newBrush.IsFrozen) newBrush.Opacity = rp.Opacity;
                rp.Foreground = newBrush;
            }

            var newRunProperty = renderRunProperty;
            if (sourceProperty.Hyperlink != null)
            {
                // Hyperlinks get an underline and the hit or normal hyperlink brush, and skip the
                // opacity handling of the other branches.
                newRunProperty.TextDecoration = TextDecorations.Underline;
                newRunProperty.Foreground = newRunProperty.IsHyperlinkHit
                    ? InnerTextContext.HyperlinkHitBrush
                    : InnerTextContext.HyperlinkBrush;
            }
            else if (newRunProperty.EffectsArgs.Any())
            {
                // Every effect takes the run Opacity; the first FillEffectArgs' brush has its
                // opacity set in place when unfrozen, then a clone of it replaces Foreground
                // before ChangeOpacity runs.
                newRunProperty.EffectsArgs.ForEach(x => x.Opacity = newRunProperty.Opacity);
                var fillEffectArgs = newRunProperty.EffectsArgs.OfType<FillEffectArgs>().FirstOrDefault();
                if (fillEffectArgs != null)
                {
                    var fillBrush = fillEffectArgs.FillBrush;
                    if (fillBrush != null)
                    {
                        if (!fillBrush.IsFrozen) fillBrush.Opacity = newRunProperty.Opacity;
                        newRunProperty.Foreground = fillBrush.Clone();
                    }
                }

                ChangeOpacity(newRunProperty);
            }
            else
            {
                ChangeOpacity(newRunProperty);
            }
            return newRunProperty;
        }
    }
}
