/*
 * Collects the formatting values reported back to the front end for the current text. Run values
 * come in through SetRunProperty, paragraph values through SetParagraphProperty, and the copy
 * constructor duplicates a whole snapshot. The two setters write separate groups of properties, so
 * calling both fills in run and paragraph state without one overwriting the other. Shadow,
 * perspective and reflection effects are flattened out of the run's effect collection into plain
 * Shadow* and ReflectionOpacity values.
 */
using Sytazo.Windows.TextEditorPlus.Api;
using Sytazo.Windows.TextEditorPlus.Utils;
using static Sytazo.Windows.TextEditorPlus.Utils.TextContext;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
 
namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// 反馈给前端的属性 
    /// </summary>
    public class FeedbackProperty
    {
        public double? FontSize { get; set; }
        public FontStyle FontStyle { get; set; }
        public FontWeight FontWeight { get; set; }
        /// <summary>
        /// Marked obsolete with error set to true, so any code that reads or writes this property
        /// fails to compile; the copy constructor and setters do not touch it.
        /// </summary>
        [Obsolete("为了有更好的字体回退策略，请使用 FontName 替代。", true)]
        public FontFamily FontFamily { get; set; }
        public FontName FontName { get; set; }
        public Brush Foreground { get; set; }
        public FontVariants FontVariants { get; set; }
        public TextDecorationCollection TextDecoration { get; set; }

        public EffectArgsCollection TextEffects { get; set; }

        public bool IsFormatPainterEnable { get; set; }
        public double? LineSpacing { get; set; }
        public double? ParagraphBefore { get; set; }
        public double? ParagraphAfter { get; set; }
        public TextHorizontalAlignment? TextHorizontalAlignment { get; set; }
        public TextVerticalAlignment? TextVerticalAlignment { get; set; }
        public MarkerStyle? MarkerStyle { get; set; }

        public ArrangingType? ArrangingType { get; set; }

        /// <summary>
        /// 段落方向
        /// </summary>
        public FlowDirection ParagraphDirection { get; set; }

        /// <summary>
        /// 缩进等级
        /// </summary>
        [Obsolete("拼写错的单词，请使用 IndentLevel 代替")]
        public int? IndentLeval
        {
            // Both accessors forward to IndentLevel, so the misspelled alias and IndentLevel
            // always read and write the same value.
            get => IndentLevel;
            set => IndentLevel = value;
        }

        public int? IndentLevel { get; set; }
        public double? SpaceBefore { get; set; }
        public double? SpaceAfter { get; set; }
        public Brush ShadowBrush { get; set; }
        public double? ShadowAngle { get; set; }
        /// <summary>
        /// ShadowBlur and ShadowOffset are non-nullable, so "no shadow" is reported as 0 here
        /// rather than null, unlike ShadowAngle and ShadowOpacity.
        /// </summary>
        public double ShadowBlur { get; set; }
        public double ShadowOffset { get; set; }
        public double? ShadowOpacity { get; set; }
        public double? ReflectionOpacity { get; set; }
        public double? Opacity { get; set; }

        public FeedbackProperty()
        {
        }

        /// <summary>
        /// 深拷贝构造
        /// </summary>
        public FeedbackProperty(FeedbackProperty data)
        {
            // Every property is copied by plain assignment; Brush and TextDecorationCollection are
            // reference types, so the new instance refers to the same brush and decoration objects
            // as the source.
            FontSize = data.FontSize;
            FontStyle = data.FontStyle;
            FontWeight = data.FontWeight;
            FontName = data.FontName;
            FontVariants = data.FontVariants;
            TextDecoration = data.TextDecoration;
            LineSpacing = data.LineSpacing;
            ParagraphBefore = data.ParagraphBefore;
            ParagraphAfter = data.ParagraphAfter;
            IndentLevel = data.IndentLevel;
            SpaceBefore = data.SpaceBefore;
            SpaceAfter = data.SpaceAfter;
            TextHorizontalAlignment = data.TextHorizontalAlignment;
            MarkerStyle = data.MarkerStyle;
            TextVerticalAlignment = data.TextVerticalAlignment;
            IsFormatPainterEnable = data.IsFormatPainterEnable;
            TextEffects = data.TextEffects;
            Foreground = data.Foreground;
            ShadowBrush = data.ShadowBrush;
            ShadowAngle = data.ShadowAngle;
            ShadowBlur = data.ShadowBlur;
            ShadowOffset = data.ShadowOffset;
            ShadowOpacity = data.ShadowOpacity;
            ReflectionOpacity = data.ReflectionOpacity;
            Opacity = data.Opacity;
            ArrangingType = data.ArrangingType;
            ParagraphDirection = data.ParagraphDirection;
        }

        public void SetRunProperty(RunProperty runProperty)
        {
            // Overwrites only run-level values; paragraph values set by SetParagraphProperty are
            // left as they are.
            FontSize = runProperty.FontSize;
            FontStyle = runProperty.FontStyle;
            FontWeight = runProperty.FontWeight;
            FontName = runProperty.FontName;
            FontVariants = runProperty.FontVariants;
            Opacity = runProperty.Opacity;
            TextDecoration = runProperty.TextDecoration;

            // TextEffects is assigned the run's EffectsArgs directly, the same collection the code
            // below reads from.
            TextEffects = runProperty.EffectsArgs;
            Foreground = runProperty.Foreground;
            // With neither a shadow nor a perspective effect present, the shadow values are reset
            // to null or 0 so an earlier run's shadow is not reported.
            if (!runProperty.EffectsArgs.ContainsType(typeof(ShadowEffectArgs)) && !runProperty.EffectsArgs.ContainsType(typeof(PerspectiveEffectArgs)))
            {
                ShadowAngle = null;
                ShadowBlur = 0;
                ShadowBrush = null;
                ShadowOffset = 0;
                ShadowOpacity = null;
            }
            else
            {
                // A shadow effect takes priority over a perspective effect: if both are present,
                // only the first ShadowEffectArgs is read.
                if (runProperty.EffectsArgs.ContainsType(typeof(ShadowEffectArgs)))
                {
                    var shadowEffectArgs = runProperty.EffectsArgs.OfType<ShadowEffectArgs>().First();
                    ShadowAngle = shadowEffectArgs.ShadowDirection;
                    ShadowBlur = shadowEffectArgs.ShadowBlur;
                    ShadowBrush = shadowEffectArgs.ShadowBrush;
                    ShadowOffset = shadowEffectArgs.ShadowDistance;
                    ShadowOpacity = shadowEffectArgs.ShadowOpacity;
                }
                else if (runProperty.EffectsArgs.ContainsType(typeof(PerspectiveEffectArgs)))
                { 
                    // Perspective values are mapped onto the same shadow properties (angle to
                    // ShadowAngle, depth to ShadowOffset, and so on), so the front end sees them
                    // as a shadow.
                    var pespectiveEffectArgs = runProperty.EffectsArgs
                        .OfType<PerspectiveEffectArgs>()
                        .First();
                    ShadowAngle = pespectiveEffectArgs.PerspectiveAngle;
                    ShadowBlur = pespectiveEffectArgs.PerspectiveBlur;
                    ShadowBrush = pespectiveEffectArgs.PerspectiveBrush;
                    ShadowOffset = pespectiveEffectArgs.PerspectiveDepth;
                    ShadowOpacity = pespectiveEffectArgs.PerspectiveOpacity;
                }
            }
            // ReflectionOpacity is null without a reflection effect; otherwise it comes from the
            // first ReflectionEffectArgs.
            if (!runProperty.EffectsArgs.ContainsType(typeof(ReflectionEffectArgs)))
            {
                ReflectionOpacity = null;
            }
            else
            {
                var reflectionEffectArgs = runProperty.EffectsArgs.OfType<ReflectionEffectArgs>().First();
                ReflectionOpacity = reflectionEffectArgs.ReflectionOpacity;
            }
        }

        public void SetParagraphProperty(ParagraphProperty paragraphProperty)
        {
            // Sets only paragraph-level values; IndentLevel, SpaceBefore, SpaceAfter and
            // TextVerticalAlignment are not updated here and keep whatever they held.
            LineSpacing = paragraphProperty.LineSpacing;
            ParagraphBefore = paragraphProperty.ParagraphBefore;
            ParagraphAfter = paragraphProperty.ParagraphAfter;
            // The paragraph's TextAlignment and MarkerProperty are converted by AlignmentConverter
            // and Converter into the front-end enum types.
            TextHorizontalAlignment = AlignmentConverter.ToTextHorizontalAlignment(paragraphProperty.TextAlignment);
            MarkerStyle = Converter.ToMarkerStyle(paragraphProperty.MarkerProperty);
            ParagraphDirection = paragraphProperty.Direction;
        }
    }
}
