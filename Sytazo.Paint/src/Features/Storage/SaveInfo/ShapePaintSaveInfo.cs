/*
 * One fill entry for a shape under contract "ShapePaint": fill content stored as a string, a
 * transform and a brush, the last two taken from the storage library's standard types.
 */
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Features.Storage.SaveInfo {
    /// <summary>
    /// 形状的填充信息
    /// </summary>
    [SaveInfoContract("ShapePaint", Description = "填充信息")]
    public class ShapePaintSaveInfo : Sytazo.Storage.SaveInfo {
        /// <summary>
        /// 形状的填充内容
        /// </summary>
        [SaveInfoMember("Geometry", Description = "填充的内容")]
        public string? Geometry {
            // Held as a string here, unlike ShapeSaveInfo.Geometry, which uses the Geometry type.
            get => _geometry;
            set => _geometry = value;
        }

        /// <summary>
        /// 填充的变换
        /// </summary>
        [SaveInfoMember("Transform", Description = "填充的Transform")]
        public Matrix Transform {
            get => _transform;
            set => _transform = value;
        }

        /// <summary>
        /// 填充的色彩
        /// </summary>
        [SaveInfoMember("Fill", Description = "填充颜色")]
        public Brush? Fill {
            get => _fill;
            set => _fill = value;
        }

        private string? _geometry;
        private Brush? _fill;
        private Matrix _transform;
    }
}
