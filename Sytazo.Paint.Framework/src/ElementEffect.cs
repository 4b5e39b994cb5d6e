/*
 * Keeps one Element's shadow, reflection and glow settings, together with the DrawingVisuals built
 * for the shadow and the reflection. Property setters either change a live visual directly
 * (opacity, blur, offset) or store the changed info and pass it back to the owner through its
 * SetShadow, SetReflection or SetGlow. The SetShadow and SetReflection methods build visuals
 * through ElementEffectService. They detach any earlier visual from the owner before attaching the
 * new one. Glow is applied as a DropShadowEffect on the owner's content presenter or on the owner
 * itself. RemoveEffect, SetEffect and RefreshEffect detach the shadow and reflection and then
 * request them again from the stored infos.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Sytazo.Paint.Framework
{
    public class ElementEffect
    {
        /// <summary>
        /// 设置或获取阴影类别，如果图元已经带有该效果，则首先清除该类效果然后设置阴影，例如图元已带有投影效果，则先清除投影效果再添加阴影效果
        /// </summary>
        public ShadowType ShadowType
        {
            get
            {
                // The type is reported only once a shadow visual exists; a shadowInfo that has
                // been assigned but has no visual still reads as None.
                if (shadowDrawingVisual != null)
                {
                    return shadowInfo.ShadowType;
                }
                return ShadowType.None;
            }
            set
            {
                // None detaches the shadow visual from the owner and drops both the info and the
                // visual; the ShadowInfo setter does not call the owner when it is given null.
                if (value == ShadowType.None)
                {
                    ownerElement.RemoveEffect(shadowDrawingVisual);
                    this.ShadowInfo = null;
                    this.shadowDrawingVisual = null;
                }
                else
                {
                    // Any other value fetches the preset for that type and assigns it through the
                    // ShadowInfo property, which passes it to the owner's SetShadow.
                    this.ShadowInfo = ShadowInfoService.GetShadowInfo(value);
                }
            }
        }
        public bool HaveEffect
        {
            get
            {
                // Glow is not counted here, so an element with only a glow reports false.
                return shadowInfo != null || reflectionInfo != null;
            }
        }

        /// <summary>
        /// 获取或设置第一条阴影的光源
        /// </summary>
        public Brush ShadowBrush
        {
            get
            {
                // This getter checks the info rather than the visual, so the brush can be read
                // before any shadow visual is built; with no shadow it reads Transparent.
                if (shadowInfo != null)
                {
                    return shadowInfo.ShadowBrush;
                }
                else
                {
                    return Brushes.Transparent;
                }
            }
            set
            {
                // A null brush or a missing shadow leaves everything unchanged. CreateShadowInner
                // draws the brush into the visual's content, so a new brush goes through the
                // owner's SetShadow instead of being set on the visual.
                if (value == null || !ContainShadow)
                {
                    return;
                }
                shadowInfo.ShadowBrush = value;
                ownerElement.SetShadow(shadowInfo);
            }
        }

        /// <summary>
        /// 获取或设置第一条阴影的不透明度
        /// </summary>
        public double ShadowOpacity
        {
            get
            {
                // Reads 1 when no shadow visual exists.
                if (shadowDrawingVisual != null)
                {
                    return shadowInfo.Opacity;
                }
                return 1;
            }
            set
            {
                if (!ContainShadow)
                {
                    return;
                }
                // The value is stored in the info and set on the visual as the plain value. This
                // replaces any extra factor applied by CreateShadow's opacity argument or by
                // SetShadowOpacity. The setter assumes the visual exists whenever shadowInfo does.
                shadowInfo.Opacity = value;
                shadowDrawingVisual.Opacity = value;
            }
        }

        public double ShadowBlurRadius
        {
            get
            {
                if (shadowDrawingVisual != null)
                {
                    return shadowInfo.BlurRadius;
                }
                return 0;
            }
            set
            {
                if (!ContainShadow)
                {
                    return;
                }
                // The radius is changed on the visual's blur in place, without rebuilding the
                // drawing.
                shadowInfo.BlurRadius = value;
                // The cast expects the visual's Effect to be a BlurEffect, as CreateShadowInner
                // sets it; a visual handed to SetShadow(DrawingVisual, ShadowInfo) must carry one
                // too.
                var blurEffect = (BlurEffect)shadowDrawingVisual.Effect;
                // The kernel is picked by the owner's area: 250 by 200 gives 50000 and uses Box,
                // while 150 by 200 gives 30000 and uses Gaussian.
                if (ownerElement.Bounds.Width * ownerElement.Bounds.Height > 40000)
                {      //如果面积大于40000
                    blurEffect.KernelType = KernelType.Box;
                }
                else
                {
                    blurEffect.KernelType = KernelType.Gaussian;
                }
                blurEffect.Radius = value;
            }
        }

        public double ShadowAngle
        {
            get
            {
                if (shadowDrawingVisual != null)
                {
                    return shadowInfo.Angle;
                }
                return 0;
            }
            set
            {
                if (!ContainShadow)
                {
                    return;
                }
                // The angle applies only to drop shadows; for other shadows, and for values
                // outside 0 to 360, the setter does nothing.
                if (!shadowInfo.IsDropShadow)
                {
                    return;
                }
                if (value <= 360 && value >= 0)
                {
                    // The old angle is kept so that ResetShadowCenterOffset can tell when the
                    // shadow leaves the 360 position.
                    double oldAngle = shadowInfo.Angle;
                    shadowInfo.Angle = value;
                    this.ResetShadowCenterOffset(oldAngle, value);
                    this.SetShadowTransform(shadowInfo.Angle);
                }

            }
        }

        public double ShadowOffset
        {
            get
            {
                if (shadowDrawingVisual != null)
                {
                    return shadowInfo.ArroundOffset;
                }
                return 0;
            }
            set
            {
                if (!ContainShadow)
                {
                    return;
                }
                // The offset applies only to drop shadows. After it is stored, the visual is moved
                // to the new ArroundOffsetX and ArroundOffsetY, or the whole shadow is requested
                // again when the angle is 360.
                if (shadowInfo.IsDropShadow)
                {
                    shadowInfo.ArroundOffset = value;
                    this.SetShadowTransform(shadowInfo.Angle);
                }
            }
        }

        /// <summary>
        /// Decides whether shadows are drawn with a transparent fill; SetShadow reads it when
        /// building the visual.
        /// </summary>
        private bool isShadowTransparent = false;

        public bool IsShadowTransparent
        {
            get
            {
                return this.isShadowTransparent;
            }
            set
            {
                this.isShadowTransparent = value;
                // The shadow is requested again only when one exists, because CreateShadowInner
                // bakes the transparency into the drawing.
                if (HaveEffect && shadowInfo != null)
                {
                    ownerElement.SetShadow(shadowInfo);
                }
            }
        }

        /// <summary>
        /// Sets the flag from a brush without requesting the shadow again. Only a SolidColorBrush
        /// with alpha 0 gives true; any other brush type, or null, gives false.
        /// </summary>
        public void InitShadowTransparent(Brush brush)
        {
            SolidColorBrush solidBrush = brush as SolidColorBrush;
            if (solidBrush == null)
            {
                this.isShadowTransparent = false;
                return;
            }

            this.isShadowTransparent = solidBrush.Color.A == 0;
        }

        /// <summary>
        /// At an angle within 0.1 of 360 (for example 359.95), the shadow is drawn as a widened
        /// stroke with no translation, so the whole shadow is requested again from the owner.
        /// Otherwise the existing visual is only moved by ArroundOffsetX and ArroundOffsetY.
        /// </summary>
        private void SetShadowTransform(double angle)
        {
            if (Math.Abs(angle - 360) < 0.1)
            {
                this.ownerElement.SetShadow(this.shadowInfo);
                return;
            }

            shadowDrawingVisual.Transform = new TranslateTransform(shadowInfo.ArroundOffsetX, shadowInfo.ArroundOffsetY);
        }

        /// <summary>
        /// Moving from 360 to any other angle requests the shadow again, so the widened-stroke
        /// drawing is replaced; moving into 360 is handled by SetShadowTransform instead.
        /// </summary>
        private void ResetShadowCenterOffset(double oldAngle, double newAngle)
        {
            if (Math.Abs(oldAngle - 360) < 0.1 && Math.Abs(newAngle - 360) >= 0.1)
            {
                this.ownerElement.SetShadow(this.shadowInfo);
            }
        }

        public ReflectionType ReflectionType
        {
            get
            {
                // This getter checks the info, not the visual, unlike ShadowType; with no
                // reflection info it reports None.
                if (reflectionInfo == null)
                {
                    return ReflectionType.None;
                }
                return this.reflectionInfo.ReflectionType;
            }
            set
            {
                // None detaches the reflection visual and drops both the visual and the info.
                if (value == ReflectionType.None)
                {
                    ownerElement.RemoveEffect(reflectionVisual);
                    this.reflectionVisual = null;
                    this.reflectionInfo = null;
                }
                else
                {
                    // Any other value builds a fresh preset from ReflectionInfoService and passes
                    // it to the owner's SetReflection.
                    this.reflectionInfo = ReflectionInfoService.GetReflectionInfo(value);
                    ownerElement.SetReflection(this.reflectionInfo);
                }
            }
        }

        /// <summary>
        /// 获取或设置倒影效果的透明度
        /// </summary>
        public double ReflectionOpacity
        {
            get
            {
                // Reads 1 until a reflection visual exists.
                if (reflectionVisual == null)
                {
                    return 1;
                }
                return this.reflectionInfo.Opacity;
            }
            set
            {
                if (!ContainReflection)
                {
                    return;
                }

                // Both the info and the live visual are changed, so no rebuild is needed; the
                // setter assumes the visual exists whenever the info does.
                this.reflectionInfo.Opacity = value;
                this.reflectionVisual.Opacity = value;
            }
        }
        /// <summary>
        /// 获取或设置第一条阴影信息。该信息一般在初始化设置阴影之后，设置阴影之前用到。如果想获取最终的阴影信息，请使用图元Element类的ShadowInfos属性
        /// </summary>
        public ShadowInfo ShadowInfo
        {
            get
            {
                return this.shadowInfo;
            }
            set
            {
                // Null only clears the field and leaves any attached shadow visual in place; a
                // non-null info is passed to the owner's SetShadow.
                this.shadowInfo = value;
                if (value != null)
                {
                    ownerElement.SetShadow(shadowInfo);
                }
            }
        }

        /// <summary>
        /// 获取或设置倒影信息
        /// </summary>
        public ReflectionInfo ReflectionInfo
        {
            get
            {
                return this.reflectionInfo;
            }
            set
            {
                // Works like ShadowInfo: null only clears the field, and a non-null info goes to
                // the owner's SetReflection.
                this.reflectionInfo = value;
                if (value != null)
                {
                    ownerElement.SetReflection(this.reflectionInfo);
                }
            }
        }


        /// <summary>
        /// 获取或设置光晕信息
        /// </summary>
        public GlowInfo GlowInfo
        {
            get
            {
                return glowInfo;
            }
            set
            {
                // A non-null glow is passed to the owner's SetGlow; null only clears the field.
                glowInfo = value;
                if (value != null)
                {
                    this.ownerElement.SetGlow(this.glowInfo);
                }
            }
        }



        /// <summary>
        /// The owner is fixed at construction, and every attach, detach and new request goes
        /// through it.
        /// </summary>
        private readonly Element ownerElement = null;


        public ElementEffect(Element owner)
        {
            this.ownerElement = owner;
        }

        /// <summary>
        /// 设置第一条阴影信息，第一条阴影信息即为图元ShadowInfos属性列表中第一个元素
        /// </summary>
        /// <param name="rotation">阴影角度，当元素有旋转变换时需与元素的旋转角度一致</param>
        public void SetShadow(Geometry geometry, ShadowInfo shadowInfo, double rotation, double thickness = 0, double opacity = 1)
        {
            // The earlier visual is detached first, so this object never leaves two shadow visuals
            // on the owner. The centre is half the owner's Bounds size, so 200 by 100 gives (100,
            // 50). The current isShadowTransparent is used, so transparency must be set before
            // this call.
            if (ContainShadow)
            {
                ownerElement.RemoveEffect(shadowDrawingVisual);
            }
            this.shadowInfo = shadowInfo;
            this.shadowDrawingVisual = ElementEffectService.CreateShadow(geometry, shadowInfo, rotation,
                new Point(ownerElement.Bounds.Width / 2,
                ownerElement.Bounds.Height / 2), thickness, this.isShadowTransparent, opacity);

            ownerElement.AddEffect(shadowDrawingVisual, true);

        }

        /// <summary>
        /// 添加阴影信息及阴影效果Visual，通常用于创建阴影形状的几何路径后再一次性创建出最终阴影Visual
        /// </summary>
        public void SetShadow(DrawingVisual shadowDrawingVisual, ShadowInfo shadowInfo)
        {
            // Takes a visual the caller has already built, for example from a geometry returned by
            // GetShadowGeometry; the old visual is detached first, as in the other overload.
            if (ContainShadow)
            {
                ownerElement.RemoveEffect(this.shadowDrawingVisual);
            }
            this.shadowInfo = shadowInfo;
            this.shadowDrawingVisual = shadowDrawingVisual;
            ownerElement.AddEffect(this.shadowDrawingVisual, true);
        }

        /// <summary>
        /// 获取阴影的几何路径，通常对于较复杂的图形不适合直接应用阴影，要求创建阴影的几何路径与原几何图形不一样，之后再绘制阴影
        /// </summary>
        public Geometry GetShadowGeometry(Geometry geometry, ShadowInfo shadowInfo, double rotation)
        {
            // Uses the same centre as SetShadow, so a geometry built here lines up with one built
            // there.
            return ElementEffectService.GetShadowGeometry(geometry, shadowInfo, rotation,
                new Point(ownerElement.Bounds.Width / 2, ownerElement.Bounds.Height / 2));
        }

        /// <summary>
        /// 添加倒影信息
        /// </summary>
        /// <param name="reflectionInfo">倒影信息</param>
        /// <param name="rotateRect">图元元素带旋转变换的边界矩形</param>
        /// <param name="rect">倒影边界矩形</param>
        public void SetReflection(ReflectionInfo reflectionInfo, Rect rotateRect = new Rect(), Rect rect = new Rect())
        {
            // Any earlier reflection visual is detached before the new one is built.
            if (ContainReflection)
            {
                ownerElement.RemoveEffect(reflectionVisual);
            }
            this.reflectionInfo = reflectionInfo;
            // A zero-width rotateRect counts as not given and is replaced by the bounds of the
            // owner's rotated geometry; CreateReflectionVisual uses its Bottom as the mirror line.
            if (Math.Abs(rotateRect.Width) < 0.001)
            {
                rotateRect = GetRotatedBoundGeometry().Bounds;
            }

            // A zero-width rect likewise falls back to the bounds of the owner's
            // RigidGeometryDefinition, without rotation.
            if (Math.Abs(rect.Width - 0.0) < 0.001)
            {
                rect = ownerElement.RigidGeometryDefinition.Bounds;
            }
            // With a glow, the clip is grown so the glow shows in the reflection. For a BlurRadius
            // of 5, the size grows by 20 and the origin moves by −10, so the rect extends 10
            // further on every side.
            if (glowInfo != null)
            {
                //让倒影需要裁剪而只显示光晕部分
                double blurRadius = glowInfo.BlurRadius; //倒影裁剪矩形的大小多增加一点。
                rect.Width += blurRadius * 4;
                rect.Height += blurRadius * 4;
                rect.X -= blurRadius * 2;
                rect.Y -= blurRadius * 2;
            }
            // The clip rect is rotated by the owner's Rotation around the centre of its Bounds,
            // and only the axis-aligned Bounds of the result is passed on. For example, a 100 by
            // 20 rect at 90 degrees becomes a 20 by 100 box around the same point.
            var clipGeo = new RectangleGeometry(rect)
            {
                Transform = new RotateTransform(ownerElement.Rotation, ownerElement.Bounds.Width / 2,
                    ownerElement.Bounds.Height / 2)
            };
            // The content presenter is the source that a VisualBrush paints into the reflection.
            Visual element = ownerElement.GetContentPresenter();
            this.reflectionVisual = ElementEffectService.CreateReflectionVisual(element, rotateRect, reflectionInfo, clipGeo.Bounds);
            ownerElement.AddEffect(this.reflectionVisual, false);
        }

        /// <summary>
        /// Applies the glow only if the target has no Effect yet; otherwise it returns false and
        /// leaves glowInfo unchanged. Without a target, it uses the owner's content presenter if
        /// that is a UIElement, and the owner otherwise.
        /// </summary>
        public bool TrySetGlow(GlowInfo glowInfo, UIElement effectAttachedObject = null)
        {
            //在带公式或图片的素材和图片的图元上设置的属性Effect时，要用ContentPresenter
            //如果自己创建图元时，如果属性Effect是个Visual，要用Element应用，这样在该应用下可正确处理光晕
            //经试验，不使用ContentPresent含有文字图元应用光晕时，第二次应用光晕会导致最近一次编辑的图元坐标偏移过大。
            if (effectAttachedObject == null)
            {
                effectAttachedObject = this.ownerElement.GetContentPresenter() as UIElement ?? this.ownerElement;
            }
            //这个判断，主要是防止自己创建图元是设置过Effect.
            if (effectAttachedObject.Effect != null)
            {
                return false;
            }


            // The glow radius is doubled for the DropShadowEffect and capped at 255, so 10 gives
            // 20 and 200 gives 255.
            double dropShadowBlurRadius = glowInfo.BlurRadius * 2;
            if (dropShadowBlurRadius > 255)
            {
                dropShadowBlurRadius = 255;
            }
            // A Direction and ShadowDepth of 0 keep the drop shadow centred under the content, so
            // it spreads evenly on every side.
            DropShadowEffect effect = new DropShadowEffect
            {
                Color = glowInfo.Color,
                Opacity = glowInfo.Opacity,
                BlurRadius = dropShadowBlurRadius,
                Direction = 0,
                ShadowDepth = 0,
                RenderingBias = RenderingBias.Performance
            };

            // 设置光晕信息
            this.glowInfo = glowInfo;
            // glowInfo is stored before RefreshEffect so that anything rebuilt there sees it;
            // SetReflection reads glowInfo to widen its clip.
            effectAttachedObject.Effect = effect;
            RefreshEffect();
            return true;
        }

        /// <summary>
        /// Works on a clone, so the owner's geometry keeps its own Transform. Any existing
        /// transform is applied first, then the owner's Rotation about the centre of its Bounds.
        /// </summary>
        public Geometry GetRotatedBoundGeometry()
        {
            var rotateRect = this.ownerElement.RigidGeometryDefinition.Clone();
            var transformGroup = new TransformGroup();
            if (rotateRect.Transform != null)
            {
                transformGroup.Children.Add(rotateRect.Transform);
            }

            transformGroup.Children.Add(new RotateTransform(ownerElement.Rotation, ownerElement.Bounds.Width / 2,
                ownerElement.Bounds.Size.Height / 2));
            rotateRect.Transform = transformGroup;
            return rotateRect;
        }
        /// <summary>
        /// Detaches the visuals but keeps the infos and the visual fields, so SetEffect can request
        /// them again; the glow is not touched.
        /// </summary>
        public void RemoveEffect()
        {
            if (ContainShadow)
            {
                ownerElement.RemoveEffect(shadowDrawingVisual);
            }
            if (ContainReflection)
            {
                ownerElement.RemoveEffect(reflectionVisual);
            }

        }


        /// <summary>
        /// Requests shadow and reflection again from the stored infos through the owner, so the
        /// owner's methods decide how they are rebuilt.
        /// </summary>
        public void SetEffect()
        {
            if (ContainShadow)
            {
                ownerElement.SetShadow(shadowInfo);
            }
            if (ContainReflection)
            {
                ownerElement.SetReflection(reflectionInfo);
            }
        }

        /// <summary>
        /// The order matters: the old visuals are detached before new ones are requested.
        /// </summary>
        public void RefreshEffect()
        {
            RemoveEffect();
            SetEffect();
        }

        /// <summary>
        /// Scales the visual without changing the info, so a factor of 0.5 with an info opacity of
        /// 0.6 shows at 0.3. Requires an existing shadow visual.
        /// </summary>
        public void SetShadowOpacity(double opacity)
        {
            shadowDrawingVisual.Opacity = opacity * this.shadowInfo.Opacity;
        }
        /// <summary>
        /// Goes through the type setters, so both visuals are detached and their infos dropped; the
        /// glow stays.
        /// </summary>
        public void ClearEffect()
        {
            this.ShadowType = ShadowType.None;
            this.ReflectionType = ReflectionType.None;
        }


        /// <summary>
        /// This checks the info, not the visual, as do ContainReflection and ContainGlowInfo.
        /// </summary>
        public bool ContainShadow
        {
            get
            {
                return shadowInfo != null;
            }

        }

        public bool ContainReflection
        {
            get
            {
                return reflectionInfo != null;
            }
        }


        public bool ContainGlowInfo
        {
            get
            {
                return glowInfo != null;
            }
        }

        /// <summary>
        /// SetShadow sets this together with shadowDrawingVisual, and ShadowType None clears both;
        /// the ShadowInfo setter on its own changes only this field.
        /// </summary>
        private ShadowInfo shadowInfo = null;
        /// <summary>
        /// 阴影的绘图上下文
        /// </summary>
        private DrawingVisual shadowDrawingVisual = null;


        private ReflectionInfo reflectionInfo = null;
        /// <summary>
        /// 倒影的绘图上下文
        /// </summary>
        private DrawingVisual reflectionVisual = null;
        /// <summary>
        /// 光晕
        /// </summary>
        private GlowInfo glowInfo = null;
    }
}
