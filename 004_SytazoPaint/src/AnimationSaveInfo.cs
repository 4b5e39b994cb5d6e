/*
 * Saved form of one animation on an element. The Type string is the key the animation factory uses
 * to rebuild the live animation. The remaining members hold timing, trigger and value settings.
 * Children nests sub-animations of the same shape, so one saved animation can form a tree.
 */
using System;
using System.Collections.Generic;
using Sytazo.Paint.Effects.Animations;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint
{
    [SaveInfoContract("Animation", Description = "动画")]
    public class AnimationSaveInfo : SaveInfo, ICloneable<AnimationSaveInfo>
    {
        /// <summary>
        /// Passed to the animation factory by SaveInfoProvider.CreateAnimation; an unknown key
        /// there produces a null animation rather than an exception.
        /// </summary>
        [SaveInfoMember("Type", Description = "类型", IsRequired = true)]
        public string Type { get; set; }

        [SaveInfoMember("Id", Description = "标识", IsRequired = true)]
        public string Id { get; set; }

        [SaveInfoMember("Number", Description = "编号")]
        public int Number { get; set; }

        [SaveInfoMember("Category", Description = "类别")]
        public AnimationCategory Category { get; set; }

        [SaveInfoMember("Trigger", Description = "触发时机")]
        public AnimationTrigger Trigger { get; set; }

        [SaveInfoMember("TriggerSource", Description = "触发源")]
        public string TriggerSource { get; set; }

        [SaveInfoMember("Duration", Description = "时长")]
        public Sytazo.Storage.Standard.TimeSpan Duration { get; set; }

        [SaveInfoMember("AccelerationRatio", Description = "加速比")]
        public double AccelerationRatio { get; set; }

        [SaveInfoMember("DecelerationRatio", Description = "减速比")]
        public double DecelerationRatio { get; set; }

        [SaveInfoMember("Center", Description = "旋转或缩放中心")]
        public Point Center { get; set; }

        /// <summary>
        /// Start and End are nullable, so either end can be left unset instead of being stored as
        /// zero.
        /// </summary>
        [SaveInfoMember("Start", Description = "起始值（Double型）")]
        public double? Start { get; set; }

        [SaveInfoMember("End", Description = "结束值（Double型）")]
        public double? End { get; set; }

        [SaveInfoMember("StartSize", Description = "起始值（Size型）")]
        public Size StartSize { get; set; }

        [SaveInfoMember("EndSize", Description = "结束值（Size型）")]
        public Size EndSize { get; set; }

        [SaveInfoMember("Orientation", Description = "方向（八种）")]
        public AnimationOrientation? Orientation { get; set; }

        [SaveInfoMember("Direction", Description = "方向（两种）")]
        public AnimationDirection? Direction { get; set; }

        [SaveInfoMember("Effect", Description = "效果（“无到有”或“有到无”）")]
        public AnimationEffect? Effect { get; set; }

        [SaveInfoMember("Path", Description = "动画路径")]
        public Path Path { get; set; }

        [SaveInfoMember("AnimationAudio", Description = "动画音效")]
        public AnimationAudioSaveInfo AnimationAudio { get; set; }

        /// <summary>
        /// Each child is itself an AnimationSaveInfo, so the nesting can go any number of levels
        /// deep.
        /// </summary>
        [SaveInfoMember("Children", Description = "动画分量集合")] 
        public List<AnimationSaveInfo> Children { get; set; }

        /// <summary>
        /// Gives this same instance a new Id and returns it rather than a copy, so caller and
        /// source share one object; ElementSaveInfo.Clone writes the result back into its own
        /// Animations list.
        /// </summary>
        public AnimationSaveInfo Clone()
        {
            Id = Guid.NewGuid().ToString();
            return this;
        }        
    }
}
