/*
 * Extra slide save data: SaveInfoExtension registers it as the "SlideAnimationExtension" extension
 * of SlideSaveInfo, and it carries the URI of the audio resource for the slide's animated
 * transition.
 */
#nullable enable
using Sytazo.Paint.Framework;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Uri = Sytazo.Storage.Standard.Uri;
namespace Sytazo.Paint.Features.Storage.SaveInfo {
    /// <summary>
    /// 幻灯片动画扩展存档数据
    /// </summary>
    [SaveInfoContract("SlideAnimationExtension")]
    [SaveInfoExtension("SlideAnimationExtension", typeof(SlideSaveInfo), Description = "幻灯片动画扩展存储")]
    public class SlideAnimationExtensionSaveInfo : Sytazo.Storage.SaveInfo {
        #region 存档信息

        /// <summary>
        /// 幻灯片动画切换音频文件资源
        /// </summary>
        [SaveInfoMember("TransitionMediaSource", IsRuntime = false,
             Description = "幻灯片动画切换音频文件资源")]
        public Uri? TransitionMediaSource {
            get => _transitionMediaSource;
            set => _transitionMediaSource = value;
        }
        #endregion

        #region 变量

        /// <summary>
        /// Null when no transition audio is set.
        /// </summary>
        private Uri? _transitionMediaSource;

        #endregion
    }
}
