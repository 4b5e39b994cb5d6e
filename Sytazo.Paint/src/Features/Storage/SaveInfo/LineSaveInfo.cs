/*
 * Save data for a line under contract "Line", holding its head and tail ends as nested
 * ArrowSaveInfo objects, either of which may be null.
 */
using Sytazo.Paint.Features.Elements.Shapes;
using Sytazo.Storage;

namespace Sytazo.Paint.Features.Storage.SaveInfo {
    /// <summary>
    /// 线条的存档信息
    /// </summary>
    [SaveInfoContract("Line")]
    public class LineSaveInfo : Sytazo.Storage.SaveInfo {
        [SaveInfoMember("HeadEnd", Description = "箭头前端")]
        public ArrowSaveInfo? HeadEnd {
            get => _headEnd;
            set => _headEnd = value;
        }

        [SaveInfoMember("TailEnd", Description = "箭头末端")]
        public ArrowSaveInfo? TailEnd {
            get => _tailEnd;
            set => _tailEnd = value;
        }

        private ArrowSaveInfo? _headEnd;
        private ArrowSaveInfo? _tailEnd;
    }
}
