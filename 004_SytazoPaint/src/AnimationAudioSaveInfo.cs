/*
 * Name and source location of a sound effect, stored in AnimationSaveInfo.AnimationAudio under its
 * own contract.
 */
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint
{
    [SaveInfoContract("AnimationAudioSaveInfo", Description = "动画音效")]
    public class AnimationAudioSaveInfo : SaveInfo
    {
        [SaveInfoMember("Name", Description = "音效名称")]
        public string Name { get; set; }

        [SaveInfoMember("Source", Description = "音效路径")]
        public Uri Source { get; set; }
    }
}
