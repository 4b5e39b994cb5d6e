/*
 * Save data for one line end under the contract name "Arrow": its type held both as the ArrowType
 * enum and as a string, plus end width and end length. Each property maps to the stored member
 * named by its SaveInfoMember key.
 */
using Sytazo.Paint.Features.Elements.Shapes;
using Sytazo.Storage;

namespace Sytazo.Paint.Features.Storage.SaveInfo {
    /// <summary>
    /// 箭头的存档信息
    /// </summary>
    [SaveInfoContract("Arrow")]
    public class ArrowSaveInfo : Sytazo.Storage.SaveInfo {
        [SaveInfoMember("Type", Description = "箭头类型")]
        public ArrowType Type {
            get => _type;
            set => _type = value;
        }

        /// <summary>
        /// Stored under its own key beside "Type" with the same description; nothing here keeps the
        /// enum and the string consistent.
        /// </summary>
        [SaveInfoMember("ArrowType", Description = "箭头类型")]
        public string? ArrowType {
            get => _arrowType;
            set => _arrowType = value;
        }

        [SaveInfoMember("Width", Description = "线端宽度")]
        public LineEndWidth Width {
            get => _width;
            set => _width = value;
        }

        [SaveInfoMember("Length", Description = "线端长度")]
        public LineEndLength Length {
            get => _length;
            set => _length = value;
        }

        private ArrowType _type;
        private string? _arrowType;
        private LineEndWidth _width;
        private LineEndLength _length;
    }
}
