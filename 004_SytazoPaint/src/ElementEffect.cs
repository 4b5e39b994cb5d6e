/*
 * Keeps one element's shadow and reflection, each as a settings object (ShadowInfo,
 * ReflectionInfo) plus the DrawingVisual built from it. Setters either patch the live visual in
 * place (opacity, blur, translation) or pass the settings back to the owner's SetShadow or
 * SetReflection. The public SetShadow and SetReflection methods do the rebuild: they remove the
 * old visual, create a new one through ElementEffectService from the owner's bounds and rotation,
 * and add it to the owner. RemoveEffect drops only the visuals and keeps the settings, so
 * SetEffect or RefreshEffect can rebuild them later.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Sytazo.Paint
{
    /// <summary>
    /// 元素特效，包括投影、阴影效果。
    /// </summary>
    public class ElementEffect
    {
        /// <summary>
        /// Element whose bounds, rotation and content the effects are built from, and which adds
        /// and removes the effect visuals.
        /// </summary>
        private readonly Element _owner;
        /// <summary>
        /// Read by CreateShadow at build time, so a change shows only after the shadow is rebuilt.
        /// </summary>
        private bool _isShadowTransparent;
        private ShadowInfo _shadowInfo;
        /// <summary>
        /// Shadow visual currently added to the owner, or null; several getters test this rather
        /// than _shadowInfo, so settings without a built visual read as defaults.
        /// </summary>
        private DrawingVisual _shadow;
        private ReflectionInfo _reflectionInfo;
        private DrawingVisual _reflection;

        /// <summary>
        /// 阴影类型。
        /// </summary>
        public ShadowType ShadowType
        {
            get
            {
                // Reports None while no visual has been built, even if _shadowInfo is already set.
                return _shadow != null ? _shadowInfo.ShadowType : ShadowType.None;
            }
            set
            {
                if (value == ShadowType.None)
                {
                    // The ShadowInfo setter skips the owner when given null, so the visual must be
                    // removed here before _shadow is dropped.
                    _owner.RemoveEffect(_shadow);
                    ShadowInfo = null;
                    _shadow = null;
                }
                else
                {
                    // Builds a fresh preset; the ShadowInfo setter then passes it to the owner's
                    // SetShadow.
                    ShadowInfo = ShadowInfoService.GetShadowInfo(value);
                }
            }
        }

        /// <summary>
        /// 拥有特效（阴影或倒影）。
        /// </summary>
        public bool HaveEffect
        {
            get
            {
                return _shadowInfo != null || _reflectionInfo != null;
            }
        }

        /// <summary>
        /// 阴影填充。
        /// </summary>
        public Brush ShadowBrush
        {
            get
            {
                return _shadowInfo != null ? _shadowInfo.ShadowBrush : Brushes.Transparent;
            }
            set
            {
                // A null brush, or an element without shadow settings, is ignored silently.
                if (value == null || !ContainShadow)
                {
                    return;
                }

                _shadowInfo.ShadowBrush = value;
                // Unlike opacity, the brush is not patched on the visual; the owner is asked to
                // redraw the shadow from the updated settings.
                _owner.SetShadow(_shadowInfo);
            }
        }

        /// <summary>
        /// 阴影透明度。
        /// </summary>
        public double ShadowOpacity
        {
            get
            {
                return _shadow != null ? _shadowInfo.Opacity : 1;
            }
            set
            {
                if (!ContainShadow)
                {
                    return;
                }

                _shadowInfo.Opacity = value;
                // Updates settings and visual together, so no rebuild is needed; this replaces any
                // factor applied earlier by SetShadowOpacity.
                _shadow.Opacity = value;
            }
        }

        /// <summary>
        /// 阴影模糊半径。
        /// </summary>
        public double ShadowBlurRadius
        {
            get
            {
                return _shadow != null ? _shadowInfo.BlurRadius : 0;
            }
            set
            {
                if (!ContainShadow)
                {
                    return;
                }

                // The next line casts the visual's Effect to BlurEffect and changes its radius in
                // place; any other effect type throws InvalidCastException.
                _shadowInfo.BlurRadius = value;
                ((BlurEffect)(_shadow.Effect)).Radius = value;
            }
        }

        /// <summary>
        /// 投影的角度（0,360]。角度以12点为0，顺时针旋转。
        /// </summary>
        public double ShadowAngle
        {
            get
            {
                return _shadow != null ? _shadowInfo.Angle : 0;
            }
            set
            {
                if (!ContainShadow)
                {
                    return;
                }

                // Only drop shadows have an angle; values outside [0, 360] and perspective shadows
                // leave everything unchanged.
                if (_shadowInfo.IsDropShadow && value <= 360 && value >= 0)
                {
                    _shadowInfo.Angle = value;
                    // Moves the existing visual instead of rebuilding it: angle 90 with offset 4
                    // translates by about (4, 0), angle 180 by about (0, 4).
                    _shadow.Transform = new TranslateTransform(_shadowInfo.ArroundOffsetX,
                        _shadowInfo.ArroundOffsetY);
                }
            }
        }

        /// <summary>
        /// 投影偏移量。Offset=sqrt(X方向偏移量^2+Y方向偏移量^2)
        /// </summary>
        public double ShadowOffset
        {
            get
            {
                return _shadow != null ? _shadowInfo.ArroundOffset : 0;
            }
            set
            {
                if (!ContainShadow)
                {
                    return;
                }

                // Perspective shadows ignore the offset.
                if (_shadowInfo.IsDropShadow)
                {
                    _shadowInfo.ArroundOffset = value;
                    // An angle within 0.1 of 360, the Arround preset's value, takes the rebuild
                    // path through the owner; every other angle only re-translates the visual.
                    if (Math.Abs(_shadowInfo.Angle - 360d) < 0.1)
                    {
                        _owner.SetShadow(_shadowInfo);
                    }
                    else
                    {
                        _shadow.Transform = new TranslateTransform(_shadowInfo.ArroundOffsetX,
                            _shadowInfo.ArroundOffsetY);
                    }
                }
            }
        }

        /// <summary>
        /// 阴影是否透明。
        /// </summary>
        /// <remarks>
        /// 图形已经预设置阴影后设置阴影透明会不生效
        /// </remarks>
        public bool IsShadowTransparent
        {
            get
            {
                return _isShadowTransparent;
            }
            set
            {
                _isShadowTransparent = value;
                // Rebuilds only when shadow settings exist.
                if (HaveEffect && _shadowInfo != null)
                {
                    _owner.SetShadow(_shadowInfo);
                }
            }
        }

        /// <summary>
        /// 初始化阴影透明。
        /// </summary>
        /// <param name="brush">画刷。</param>
        public void InitShadowTransparent(Brush brush)
        {
            // Only a SolidColorBrush can count as transparent; a null brush, a gradient or any
            // other brush gives false.
            var brs = brush as SolidColorBrush;
            if (brs == null)
            {
                _isShadowTransparent = false;
                return;
            }
            // Color equality compares all four channels, so only exact Colors.Transparent matches
            // and transparent black does not; this sets the field without any redraw.
            _isShadowTransparent = brs.Color.Equals(Colors.Transparent);
        }

        /// <summary>
        /// 倒影类型。
        /// </summary>
        public ReflectionType ReflectionType
        {
            get
            {
                return _reflectionInfo?.ReflectionType ?? ReflectionType.None;
            }
            set
            {
                if (value == ReflectionType.None)
                {
                    // Removes the visual before dropping the settings, so the reflection leaves
                    // the owner.
                    _owner.RemoveEffect(_reflection);
                    _reflection = null;
                    _reflectionInfo = null;
                }
                else
                {
                    _reflectionInfo = ReflectionInfoService.GetReflectionInfo(value);
                    _owner.SetReflection(_reflectionInfo);
                }
            }
        }

        /// <summary>
        /// 倒影透明度。
        /// </summary>
        public double ReflectionOpacity
        {
            get
            {
                if (_reflection == null)
                {
                    return 1;
                }
                return _reflectionInfo.Opacity;
            }
            set
            {
                if (!ContainReflection)
                {
                    return;
                }

                _reflectionInfo.Opacity = value;
                _reflection.Opacity = value;
            }
        }

        /// <summary>
        /// 阴影信息。
        /// </summary>
        public ShadowInfo ShadowInfo
        {
            get
            {
                return _shadowInfo;
            }
            set
            {
                // Assigning null only clears the field; a drawn shadow stays on the owner until
                // ShadowType is set to None or RemoveEffect runs.
                _shadowInfo = value;
                if (value != null)
                {
                    _owner.SetShadow(_shadowInfo);
                }
            }
        }

        /// <summary>
        /// 倒影信息。
        /// </summary>
        public ReflectionInfo ReflectionInfo
        {
            get
            {
                return _reflectionInfo;
            }
            set
            {
                // Same rule as ShadowInfo: null clears the field but leaves any drawn reflection
                // in place.
                _reflectionInfo = value;
                if (value != null)
                {
                    _owner.SetReflection(_reflectionInfo);
                }
            }
        }

        /// <summary>
        /// 元素特效构造函数。
        /// </summary>
        /// <param name="owner">元素所属者。</param>
        public ElementEffect(Element owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// 设置阴影。
        /// </summary>
        /// <param name="geometry">几何图形。</param>
        /// <param name="shadowInfo">阴影信息。</param>
        /// <param name="rotation">旋转角度。</param>
        /// <param name="thickness">厚度。</param>
        /// <param name="opacity">控制阴影透明度。</param>
        public void SetShadow(Geometry geometry, ShadowInfo shadowInfo, double rotation, double thickness = 0,
                              double opacity = 1)
        {
            // When settings exist, the visual from the previous build is removed, so the new one
            // replaces it.
            if (ContainShadow)
            {
                _owner.RemoveEffect(_shadow);
            }

            _shadowInfo = shadowInfo;
            // The rotation centre is the middle of the owner's bounds, e.g. (50, 25) for 100 x 50
            // bounds.
            _shadow = ElementEffectService.CreateShadow(geometry, shadowInfo, rotation,
                new Point(_owner.Bounds.Width / 2, _owner.Bounds.Height / 2), thickness, _isShadowTransparent, opacity);
            _owner.AddEffect(_shadow, true);
        }

        /// <summary>
        /// 设置倒影。
        /// </summary>
        /// <param name="reflectionInfo">倒影信息。</param>
        /// <param name="rotateRect">倒影定位的矩形。</param>
        /// <param name="rect">倒影定位的矩形。</param>
        public void SetReflection(ReflectionInfo reflectionInfo, Rect rotateRect = default(Rect),
                                  Rect rect = default(Rect))
        {
            if (ContainReflection)
            {
                _owner.RemoveEffect(_reflection);
            }

            // The cast requires the owner's content presenter to be a ContentPresenter; it is
            // passed to CreateReflectionVisual.
            var reflectionVisual = (ContentPresenter)_owner.GetContentPresenter();
            _reflectionInfo = reflectionInfo;
            // A default Rect has zero width, so a width under 0.001 means not supplied and the
            // rotated bound geometry's box is used instead.
            if (Math.Abs(rotateRect.Width) < 0.001)
            {
                rotateRect = GetRotatedBoundGeometry().Bounds;
            }

            // Likewise an unsupplied rect falls back to the unrotated bound geometry's box.
            if (Math.Abs(rect.Width - 0) < 0.001)
            {
                rect = _owner.BoundGeometry.Bounds;
            }

            var rectangle = new RectangleGeometry(rect);
            // The Bounds of the rotated rectangle are its axis-aligned box: a 100 x 50 rect at the
            // origin turned 90 degrees about (50, 25) spans x 25 to 75, y -25 to 75.
            rectangle.Transform = new RotateTransform(_owner.Rotation, _owner.Bounds.Width / 2,
                _owner.Bounds.Size.Height / 2);
            _reflection = ElementEffectService.CreateReflectionVisual(reflectionVisual, rotateRect,
                reflectionInfo, rectangle.Bounds);
            _owner.AddEffect(_reflection, false);
        }

        /// <summary>
        /// 获取旋转后的边框图形。
        /// </summary>
        /// <returns>旋转后的边框图形。</returns>
        public Geometry GetRotatedBoundGeometry()
        {
            // Cloning keeps the owner's own BoundGeometry transform untouched when the new
            // transform is assigned below.
            var geometry = _owner.BoundGeometry.Clone(); //边框图形
            var transform = new TransformGroup();
            
            //新的边框图形需要保持原来的Transform
            // ReSharper disable once ConvertIfStatementToNullCoalescingExpression
            if (geometry.Transform != null)
            {
                // Added first because TransformGroup applies its children in order, so the
                // existing transform runs before the rotation.
                transform.Children.Add(geometry.Transform);
            }

            transform.Children.Add(new RotateTransform(_owner.Rotation, _owner.Bounds.Width / 2,
                _owner.Bounds.Size.Height / 2));
            geometry.Transform = transform;
            return geometry;
        }

        /// <summary>
        /// 移除效果。
        /// </summary>
        public void RemoveEffect()
        {
            // Only the visuals go; the settings remain so that SetEffect can rebuild them.
            if (ContainShadow)
            {
                _owner.RemoveEffect(_shadow);
            }
            if (ContainReflection)
            {
                _owner.RemoveEffect(_reflection);
            }
        }

        /// <summary>
        /// 设置效果。
        /// </summary>
        public void SetEffect()
        {
            if (ContainShadow)
            {
                _owner.SetShadow(_shadowInfo);
            }
            if (ContainReflection)
            {
                _owner.SetReflection(_reflectionInfo);
            }
        }

        /// <summary>
        /// 刷新效果。
        /// </summary>
        public void RefreshEffect()
        {
            // Removes the visuals, then rebuilds them from the retained settings; reversing the
            // order would remove what was just built.
            RemoveEffect();
            SetEffect();
        }

        /// <summary>
        /// 设置阴影透明度。
        /// 仅ActiveObject会自动变换阴影透明度，重绘橡皮擦时，需要调用此方法再次设置阴影透明度。
        /// </summary>
        /// <param name="opacity">透明度。</param>
        public void SetShadowOpacity(double opacity)
        {
            // Scales the stored opacity rather than replacing it: 0.5 on the default 0.45 gives
            // 0.225. There is no ContainShadow check, so a shadow visual must already exist.
            _shadow.Opacity = opacity * _shadowInfo.Opacity;
        }

        /// <summary>
        /// 清除所有特效。
        /// </summary>
        public void ClearEffect()
        {
            // Goes through the property setters so that both visuals leave the owner as well as
            // the settings being cleared.
            ShadowType = ShadowType.None;
            ReflectionType = ReflectionType.None;
        }

        /// <summary>
        /// 拥有阴影。
        /// </summary>
        public bool ContainShadow
        {
            get
            {
                // Tests the settings, whereas the getters above test the visual.
                return _shadowInfo != null;
            }
        }

        /// <summary>
        /// 拥有倒影。
        /// </summary>
        public bool ContainReflection
        {
            get
            {
                return _reflectionInfo != null;
            }
        }
    }
}
