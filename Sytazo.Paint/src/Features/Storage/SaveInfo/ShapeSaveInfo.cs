/*
 * Save data for a shape element under contract "Shape", extending ElementSaveInfo. The outline
 * comes in three forms: a required Geometry, an optional path string and an optional list of
 * ShapePathSaveInfo. Next to these sit background and outline brushes, stroke thickness, line type
 * and opacity, and text layout values (width, two margins, a custom-location flag). Nested save
 * objects carry inline text, line ends, effects, fills and pen settings. Every property simply
 * wraps its field; the key in each SaveInfoMember attribute names the stored member, which can
 * differ from the property name.
 */
#nullable enable
using System.Collections.Generic;
using Sytazo.Paint.Framework;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Features.Storage.SaveInfo {
    /// <summary>
    /// 形状的存档信息
    /// </summary>
    [SaveInfoContract("Shape", Description = "形状")]
    public class ShapeSaveInfo : ElementSaveInfo {
        /// <summary>
        /// 形状的路径信息
        /// </summary>
        [SaveInfoMember("Geometry", IsRequired = true, Description = "形状Geometry")]
        public Geometry? Geometry {
            get => _geometry;
            set => _geometry = value;
        }

        /// <summary>
        /// 形状的路径字符串
        /// </summary>
        [SaveInfoMember("Path", IsRequired = false, Description = "形状的绘制路径")]
        public string? Path {
            get => _path;
            set => _path = value;
        }

        /// <summary>
        /// 形状的多路径信息
        /// </summary>
        [SaveInfoMember("ShapePaths", IsRequired = false, Description = "形状的多绘制路径")]
        public IList<ShapePathSaveInfo>? ShapePaths {
            get => _shapePaths;
            set => _shapePaths = value;
        }

        /// <summary>
        /// 背景色信息
        /// </summary>
        [SaveInfoMember("Background", Description = "背景")]
        public Brush? Background {
            get => _background;
            set => _background = value;
        }

        /// <summary>
        /// 轮廓色信息
        /// </summary>
        [SaveInfoMember("Foreground", Description = "轮廓")]
        public Brush? Foreground {
            // Property Foreground and key "Foreground" are backed by the field _borderColor, so
            // this is the outline brush.
            get => _borderColor;
            set => _borderColor = value;
        }

        /// <summary>
        /// 轮廓粗细的信息
        /// </summary>
        [SaveInfoMember("Thickness", Description = "轮廓粗细", DefaultValue = 2d)]
        public double Thickness {
            // The attribute's DefaultValue of 2 is only metadata; the field starts at 0, so a new
            // instance reads 0 until assigned.
            get => _thickness;
            set => _thickness = value;
        }

        [SaveInfoMember("LineType", Description = "线条类型")]
        public LineType LineType {
            get => _lineType;
            set => _lineType = value;
        }

        /// <summary>
        /// 形状的不透明度
        /// </summary>
        [SaveInfoMember("Opacity", Description = "透明度", DefaultValue = 1d)]
        public double ShapeOpacity {
            // Stored under the key "Opacity" with DefaultValue 1, while the field itself starts at
            // 0 on a new instance.
            get => _shapeOpacity;
            set => _shapeOpacity = value;
        }

        [SaveInfoMember("InlineText", Description = "文本信息")]
        public TextSaveInfo? TextInfo {
            // Stored under the key "InlineText", not "TextInfo".
            get => _textInfo;
            set => _textInfo = value;
        }

        [SaveInfoMember("Line", Description = "线条信息")]
        public LineSaveInfo? LineInfo {
            get => _line;
            set => _line = value;
        }

        /// <summary>
        /// 形状的特效
        /// </summary>
        [SaveInfoMember("Effects", Description = "特效")]
        [ComplexSaveInfo]
        public IList<EffectSaveInfo>? Effects {
            // Besides SaveInfoMember this list carries ComplexSaveInfo, and its elements are typed
            // as the EffectSaveInfo base, so derived entries such as MirrorSaveInfo fit in it.
            get => _effects;
            set => _effects = value;
        }

        /// <summary>
        /// 贝塞尔手柄点
        /// </summary>
        [SaveInfoMember("ControlPoints", Description = "贝塞尔手柄点")]
        public IList<int>? ControlPoints {
            get => _controlPoints;
            set => _controlPoints = value;
        }

        /// <summary>
        /// 形状的填充
        /// </summary>
        [SaveInfoMember("Paints", IsRuntime = true, Description = "填充")]
        public IList<ShapePaintSaveInfo>? Paints {
            // Paints is marked IsRuntime = true, whereas the text layout members below are marked
            // IsRuntime = false.
            get => _paints;
            set => _paints = value;
        }

        /// <summary>
        /// 文本宽度，仅当是文本的时候才会有
        /// </summary>
        [SaveInfoMember("TextWidth", IsRuntime = false, Description = "文本宽度")]
        public double TextWidth {
            // Meaningful only for text shapes, according to its documentation; otherwise it keeps
            // the field default of 0.
            get => _textWidth;
            set => _textWidth = value;
        }

        /// <summary>
        /// 文本四边边距
        /// </summary>
        [SaveInfoMember("TextMargin", IsRuntime = false, Description = "文本四边边距")]
        public Thickness TextMargin {
            get => _textMargin;
            set => _textMargin = value;
        }

        /// <summary>
        /// 文本容器四边边距
        /// </summary>
        [SaveInfoMember("TextContainerMargin", IsRuntime = false, Description = "文本容器四边边距")]
        public Thickness TextContainerMargin {
            get => _textContainerMargin;
            set => _textContainerMargin = value;
        }

        /// <summary>
        /// 是否自定义文本框位置
        /// </summary>
        [SaveInfoMember("IsTextLocationCustomize", IsRuntime = false, Description = "是否自定义文本框位置")]
        public bool IsTextLocationCustomize {
            get => _isTextLocationCustomize;
            set => _isTextLocationCustomize = value;
        }

        /// <summary>
        /// 绘制笔的设置
        /// </summary>
        [SaveInfoMember("PenSetting", Description = "绘制笔的设置")]
        public PenSettingSaveInfo? PenSetting {
            get => _penSetting;
            set => _penSetting = value;
        }

        private Geometry? _geometry;
        private string? _path;
        private Thickness _textMargin;
        private Thickness _textContainerMargin;
        private double _textWidth;
        private bool _isTextLocationCustomize;

        private IList<ShapePathSaveInfo>? _shapePaths;
        private Brush? _background;
        private Brush? _borderColor;
        private double _thickness;
        private LineType _lineType;
        private double _shapeOpacity;
        private TextSaveInfo? _textInfo;
        private LineSaveInfo? _line;
        private IList<EffectSaveInfo>? _effects;
        private IList<int>? _controlPoints;
        private IList<ShapePaintSaveInfo>? _paints;
        private PenSettingSaveInfo? _penSetting;
    }
}
