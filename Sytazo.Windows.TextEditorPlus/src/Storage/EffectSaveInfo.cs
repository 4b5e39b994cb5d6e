/*
 * Turns a stored effect record back into the matching effect argument object. It picks the args
 * type by testing the record's runtime type against each known save-info class in turn. On the
 * way, numeric fields are brought into range, either by explicit comparisons or through
 * CoerceValue with per-field bounds, while brushes and colours are copied across as they are.
 * Records of an unrecognised type end in the fallback at the bottom. Because the base class
 * declares an instance method also named ToEffectArgs, instance-call syntax binds to that abstract
 * member, so this extension runs only when invoked as a static method.
 */
using Sytazo.Storage;
using Sytazo.Windows.TextEditorPlus.Document;
using System;

namespace Sytazo.Windows.TextEditorPlus.Storage
{
    /// <summary>
    /// 存储特效信息
    /// </summary>
    public abstract class EffectSaveInfo : SaveInfo
    {
        /// <summary>
        /// 转化成特效参数
        /// </summary>
        /// <returns></returns>
        public abstract ITextEffectArgs ToEffectArgs();
    }
    /// <summary>
    /// 存储特效信息 扩展支持
    /// </summary>
    static class EffectSaveInfoExtension
    {
        /// <summary>
        /// 将这个操作转化成TextEffectArgs类型
        /// </summary>
        /// <param name="effectSaveInfo"></param>
        /// <returns></returns>
        public static ITextEffectArgs ToEffectArgs(this EffectSaveInfo effectSaveInfo)
        {
            // Checks run top to bottom and the first matching type wins; a fill record carries
            // only a brush, so nothing here needs range checking.
            if (effectSaveInfo is FillEffectSaveInfo fillEffectSaveInfo)
            {
                return new FillEffectArgs
                {
                    FillBrush = fillEffectSaveInfo.FillBrush,
                };
            }
            else if (effectSaveInfo is FrameEffectSaveInfo frameEffectSaveInfo)
            {
                // Working on local copies leaves the stored record unchanged; thickness only gets
                // a lower bound, so -2 becomes 0 while 15 stays 15.
                double fThinkness = frameEffectSaveInfo.FrameThinkness;
                double fOpacity = frameEffectSaveInfo.FrameOpacity;
                if (fThinkness < 0)
                {
                    fThinkness = 0;
                }
                // Opacity is held to 0..1: -0.3 becomes 0, 1.4 becomes 1, and 0.6 passes through.
                if (fOpacity < 0)
                {
                    fOpacity = 0;
                }
                if (fOpacity > 1)
                {
                    fOpacity = 1;
                }
                return new FrameEffectArgs
                {
                    FrameBrush = frameEffectSaveInfo.FrameBrush,
                    FrameThinkness = fThinkness,
                    FrameOpacity = fOpacity,
                };
            }
            else if (effectSaveInfo is HaloEffectSaveInfo haloEffectSaveInfo)
            {
                // Opacity uses the same 0..1 range as the frame case, while the halo weight only
                // gets a lower bound of 0.
                double fOpacity = haloEffectSaveInfo.Opacity;
                double fWeight = haloEffectSaveInfo.Weight;
                if (fOpacity < 0)
                {
                    fOpacity = 0;
                }
                if (fOpacity > 1)
                {
                    fOpacity = 1;
                }
                if (fWeight < 0)
                {
                    fWeight = 0;
                }
                return new HaloEffectArgs
                {
                    HaloColor = haloEffectSaveInfo.Color,
                    HaloOpacity = fOpacity,
                    HaloWeight = fWeight,
                };
            }
            else if (effectSaveInfo is ShadowEffectSaveInfo shadowEffectSaveInfo)
            {
                // Each numeric field goes through CoerceValue with its own bounds: blur and
                // distance 0 to 200, direction 0 to 450, opacity 0 to 1.
                return new ShadowEffectArgs
                {
                    ShadowBrush = shadowEffectSaveInfo.Brush,
                    ShadowBlur = Sytazo.Windows.TextEditorPlus.Utils.CoerceCorrect.CoerceValue(shadowEffectSaveInfo.Blur, 0, 200),
                    ShadowDirection = Sytazo.Windows.TextEditorPlus.Utils.CoerceCorrect.CoerceValue(shadowEffectSaveInfo.Direction, 0, 450),
                    ShadowDistance = Sytazo.Windows.TextEditorPlus.Utils.CoerceCorrect.CoerceValue(shadowEffectSaveInfo.Distance, 0, 200),
                    ShadowOpacity = Sytazo.Windows.TextEditorPlus.Utils.CoerceCorrect.CoerceValue(shadowEffectSaveInfo.Opacity, 0, 1),
                };
            }
            else if (effectSaveInfo is ReflectionEffectSaveInfo reflectionEffectSaveInfo)
            {
                // Reflection has no brush; depth and opacity use 0 to 1, and distance gets no
                // practical upper bound since double.MaxValue is passed.
                return new ReflectionEffectArgs
                {
                    ReflectionDepth = Sytazo.Windows.TextEditorPlus.Utils.CoerceCorrect.CoerceValue(reflectionEffectSaveInfo.Depth, 0, 1),
                    ReflectionDistance = Sytazo.Windows.TextEditorPlus.Utils.CoerceCorrect.CoerceValue(reflectionEffectSaveInfo.Distance, 0, double.MaxValue),
                    ReflectionOpacity = Sytazo.Windows.TextEditorPlus.Utils.CoerceCorrect.CoerceValue(reflectionEffectSaveInfo.Opacity, 0, 1),
                };
            }
            else if (effectSaveInfo is PerspectiveEffectSaveInfo pEffectSaveInfo)
            {
                // Unlike the other branches, these checks write the bounded values back into the
                // save info itself, so the caller's record is changed by this call.
                if (pEffectSaveInfo.Opacity < 0)
                {
                    pEffectSaveInfo.Opacity = 0;
                }
                if (pEffectSaveInfo.Opacity > 1)
                {
                    pEffectSaveInfo.Opacity = 1;
                }
                if (pEffectSaveInfo.Blur < 0)
                {
                    pEffectSaveInfo.Blur = 0;
                }
                if (pEffectSaveInfo.Depth < 0)
                {
                    pEffectSaveInfo.Depth = 0;
                }
                if (pEffectSaveInfo.Depth > 1)
                {
                    pEffectSaveInfo.Depth = 1;
                }
                // The angle is fixed at 30 here rather than read from the record.
                return new PerspectiveEffectArgs
                {
                    PerspectiveBrush = pEffectSaveInfo.Brush,
                    PerspectiveAngle = 30,
                    PerspectiveBlur = pEffectSaveInfo.Blur,
                    PerspectiveDepth = pEffectSaveInfo.Depth,
                    PerspectiveOpacity = pEffectSaveInfo.Opacity,
                };
            }
            // A record matching none of the types above throws only when the debug flag is on.
            if (Sytazo.ComponentModel.DebuggingProperties.IsDebug)
            {
                throw new ArgumentException("存在文本不认识的特效，仅调试下抛出，请找李明");
            }
            // Otherwise a FillEffectArgs made with its default constructor, with no properties set
            // here, is returned, so loading continues instead of failing.
            return new FillEffectArgs();
        }
    }
}
