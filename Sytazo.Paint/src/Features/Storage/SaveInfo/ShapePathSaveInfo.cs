/*
 * Save data for one drawing path of a shape under contract "ShapePath". It holds the path string,
 * which the attribute marks as required, the fill mode and whether the path is filled and stroked.
 * It also holds a runtime extrusion flag and an optional frame width and height. ShapeSaveInfo
 * keeps a list of these in ShapePaths next to its single Path string.
 */
#nullable enable
using Sytazo.Paint.Features.Elements.Shapes;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Features.Storage.SaveInfo {
    /// <summary>
    /// 形状的绘制路径信息
    /// </summary>
    [SaveInfoContract("ShapePath", Description = "形状的绘制路径信息")]
    public class ShapePathSaveInfo : Sytazo.Storage.SaveInfo {
        /// <summary>
        /// 形状的绘制路径
        /// </summary>
        [SaveInfoMember("Path", IsRequired = true, Description = "形状的绘制路径")]
        public string? Path {
            get => _path;
            set => _path = value;
        }

        /// <summary>
        /// 填充模式
        /// </summary>
        [SaveInfoMember("FillMode", Description = "填充模式")]
        public FillMode FillMode {
            get => _fillMode;
            set => _fillMode = value;
        }

        /// <summary>
        /// 是否存在填充
        /// </summary>
        [SaveInfoMember("IsFilled", Description = "是否存在填充")]
        public bool IsFilled {
            get => _isFilled;
            set => _isFilled = value;
        }

        /// <summary>
        /// 是否存在轮廓
        /// </summary>
        [SaveInfoMember("IsStroke", Description = "是否存在轮廓")]
        public bool IsStroke {
            get => _isStroke;
            set => _isStroke = value;
        }

        /// <summary>
        /// 指定在此路径使用 3D 拉伸
        /// </summary>
        [SaveInfoMember("IsExtrusionOk", IsRuntime = true, Description = "指定在此路径使用 3D 拉伸")]
        public bool IsExtrusionOk {
            get => _isExtrusionOk;
            set => _isExtrusionOk = value;
        }

        /// <summary>
        /// 指定框架的宽度或在路径坐标系统中应在使用的最大的 x 坐标
        /// </summary>
        [SaveInfoMember("Width", IsRuntime = false, Description = "指定框架的宽度或在路径坐标系统中应在使用的最大的 x 坐标")]
        public double? Width {
            get => _width;
            set => _width = value;
        }

        /// <summary>
        /// 指定框架的高度或在路径坐标系统中应在使用的最大的 y 坐标
        /// </summary>
        [SaveInfoMember("Height", IsRuntime = false, Description = "指定框架的高度或在路径坐标系统中应在使用的最大的 y 坐标")]
        public double? Height {
            get => _height;
            set => _height = value;
        }

        /// <summary>
        /// The required marking lives in the attribute; the field itself starts null until a path
        /// is assigned.
        /// </summary>
        private string? _path;
        private FillMode _fillMode;
        private bool _isFilled;
        private bool _isStroke;
        /// <summary>
        /// IsExtrusionOk is the only member here marked IsRuntime = true, while Width and Height
        /// are marked IsRuntime = false.
        /// </summary>
        private bool _isExtrusionOk;
        /// <summary>
        /// Width and Height are nullable, so an absent frame size stays null instead of becoming 0.
        /// </summary>
        private double? _width;
        private double? _height;
    }
}
