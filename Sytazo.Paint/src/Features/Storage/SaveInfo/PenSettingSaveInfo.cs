/*
 * Saved pen options under contract "PenSetting": line cap, line join, dash style and whether
 * arrows are dashed. Every member is nullable with DefaultValue null, so an option left unset
 * stays distinguishable from one that was set.
 */
#nullable enable
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using DashStyle = Sytazo.Storage.Standard.DashStyle;

namespace Sytazo.Paint.Features.Storage.SaveInfo {
    /// <summary>
    /// 绘制笔设置的存储
    /// </summary>
    [SaveInfoContract("PenSetting")]
    public class PenSettingSaveInfo : Sytazo.Storage.SaveInfo {
        /// <summary>
        /// 线段末端的形状
        /// </summary>
        [SaveInfoMember("LineCap", Description = "线段末端的形状", DefaultValue = null)]
        public PenLineCap? LineCap {
            get => _lineCap;
            set => _lineCap = value;
        }

        /// <summary>
        /// 连接两条线或线段的形状
        /// </summary>
        [SaveInfoMember("LineJoin", Description = "连接两条线或线段的形状", DefaultValue = null)]
        public PenLineJoin? LineJoin {
            get => _lineJoin;
            set => _lineJoin = value;
        }

        /// <summary>
        /// 虚线类型
        /// </summary>
        [SaveInfoMember("DashStyle", Description = "边框虚线类型", DefaultValue = null)]
        [CanBeNull]
        public DashStyle? DashStyle {
            get => _dashStyle;
            set => _dashStyle = value;
        }

        /// <summary>
        /// 箭头是否是虚线
        /// </summary>
        [SaveInfoMember("IsArrowDash", Description = "箭头是否虚线", DefaultValue = null)]
        public bool? IsArrowDash {
            get => _isArrowDash;
            set => _isArrowDash = value;
        }

        private PenLineCap? _lineCap;
        private PenLineJoin? _lineJoin;
        private DashStyle? _dashStyle;
        private bool? _isArrowDash;
    }
}
