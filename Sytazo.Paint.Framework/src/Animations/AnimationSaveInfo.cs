/*
 * Defines how one animation is stored. Every property carries a SaveInfoMember key so the storage
 * layer can read and write it, and the class contract names Id as the member that identifies a
 * record. Children lets an animation nest component animations of the same type. AnimationAudio
 * nests a second contract that holds a sound's name and source. TimeSpan and Uri resolve to the
 * storage library's types through the aliases above, not to the System ones. Clone is the only
 * behaviour here: it returns a memberwise copy that differs from the source only in its newly
 * generated Id.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using TimeSpan = Sytazo.Storage.Standard.TimeSpan;
using Uri = Sytazo.Storage.Standard.Uri;

namespace Sytazo.Paint.Framework.Animations
{
    /// <summary>
    /// UniqueIdentifyMemberName points at Id, so the storage layer treats Id as this record's
    /// identity. That is why Clone assigns a fresh value instead of keeping the source's Id.
    /// </summary>
    [SaveInfoContract("Animation", Description = "动画", UniqueIdentifyMemberName = nameof(Id))]
    public class AnimationSaveInfo : SaveInfo, ICloneable<AnimationSaveInfo>
    {
        /// <summary>
        /// 动画节点类型
        /// </summary>
        [SaveInfoMember("Type", Description = "类型")]
        public string Type { get; set; }

        /// <summary>
        /// ID
        /// </summary>
        [SaveInfoMember("Id", Description = "标识")]
        public string? Id { get; set; }

        /// <summary>
        /// 播放次序
        /// </summary>
        /// <remarks>
        /// - 0表示点击播放 <para/>
        /// - 大于0的正整数代表自动播放次序 <para/>
        /// </remarks>
        [SaveInfoMember("Number", Description = "编号")]
        public int Number { get; set; }

        /// <summary>
        /// 动画类别
        /// </summary>
        [SaveInfoMember("Category", Description = "类别")]
        public AnimationCategory Category { get; set; }

        /// <summary>
        /// 触发时机
        /// </summary>
        [SaveInfoMember("Trigger", Description = "触发时机")]
        public AnimationTrigger Trigger { get; set; }

        /// <summary>
        /// 如果 Trigger = TriggeredByOther 时，则这里传相应的触发器 ID
        /// </summary>
        [SaveInfoMember("TriggerSource", Description = "触发源")]
        public string? TriggerSource { get; set; }

        /// <summary>
        /// 持续时间
        /// </summary>
        [SaveInfoMember("Duration", Description = "时长")]
        public TimeSpan Duration { get; set; }

        /// <summary>
        /// 延迟时间
        /// </summary>
        [SaveInfoMember("Delay", Description = "延时")]
        public TimeSpan Delay { get; set; }

        /// <summary>
        /// 由慢到快速度占整体的比例，介于[0, 1]之间，且与减速比之和<=1
        /// </summary>
        [SaveInfoMember("AccelerationRatio", Description = "加速比")]
        public double AccelerationRatio { get; set; }

        /// <summary>
        ///由快到慢速度占整体的比例，介于[0, 1]之间，且与加速比之和<=1
        /// </summary>
        [SaveInfoMember("DecelerationRatio", Description = "减速比")]
        public double DecelerationRatio { get; set; }

        /// <summary>
        /// 配置播放次数。为 1 表示只播放 1 次；大于 0 表示具体的播放次数
        /// </summary>
        [SaveInfoMember("RepeatBehavior", Description = "播放次数", DefaultValue = 1)]
        public double RepeatBehavior { get; set; }

        /// <summary>
        /// 旋转、缩放的中心点
        /// </summary>
        [SaveInfoMember("Center", Description = "旋转或缩放中心")]
        public Point Center { get; set; }

        /// <summary>
        /// （Double）从开始到终止角度偏移量
        /// </summary>
        [SaveInfoMember("Start", Description = "起始值（Double型）")]
        public double? Start { get; set; }

        /// <summary>
        /// 终止角度偏移量
        /// </summary>
        [SaveInfoMember("End", Description = "结束值（Double型）")]
        public double? End { get; set; }

        /// <summary>
        /// （Size）初始缩放尺寸
        /// </summary>
        [SaveInfoMember("StartSize", Description = "起始值（Size型）")]
        public Size StartSize { get; set; }

        /// <summary>
        /// 终止缩放尺寸
        /// </summary>
        [SaveInfoMember("EndSize", Description = "结束值（Size型）")]
        public Size EndSize { get; set; }

        /// <summary>
        /// 动画方向（八楷）
        /// </summary>
        [SaveInfoMember("Orientation", Description = "方向（八种）")]
        public AnimationOrientation? Orientation { get; set; }

        /// <summary>
        /// 动画方向（正反）
        /// </summary>
        [SaveInfoMember("Direction", Description = "方向（两种）")]
        public AnimationDirection? Direction { get; set; }

        /// <summary>
        /// 日志动画效果（如“无到有”或者“有到无”）
        /// </summary>
        [SaveInfoMember("Effect", Description = "效果（“无到有”或“有到无”）")]
        public AnimationEffect? Effect { get; set; }

        /// <summary>
        /// 运行时候生成的曲线
        /// </summary>
        [SaveInfoMember("Path", Description = "动画路径")]
        public Path? Path { get; set; }

        /// <summary>
        /// 用于动画播放时的音效
        /// </summary>
        [SaveInfoMember("AnimationAudio", Description = "动画音效")]
        public AnimationAudioSaveInfo? AnimationAudio { get; set; }

        /// <summary>
        /// 预定义的抖动级别
        /// </summary>
        [SaveInfoMember("Magnitude", Description = "级别")]
        public AnimationMagnitude? Magnitude { get; set; }

        /// <summary>
        /// 频率
        /// </summary>
        [SaveInfoMember("Frequency", Description = "频率")]
        public double? Frequency { get; set; }

        /// <summary>
        /// 动画分量集合（嵌套属性）
        /// </summary>
        [SaveInfoMember("Children", Description = "动画分量集合")]
        public List<AnimationSaveInfo>? Children { get; set; }

        /// <summary>
        /// 存放某串动画的标识，如果它不为 null 可并不仅仅表示这一个动画，它表示其后的一串动画，而且不包括后面串里的递归动画
        /// </summary>
        [SaveInfoMember("AnimationSequence", Description = "动画序列")]
        public string? AnimationSequence { get; set; }

        /// <summary>
        /// MemberwiseClone is shallow. The copy gets its own value-typed members, but it references
        /// the same Children list and the same AnimationAudio instance as the source, so editing
        /// either one through the copy also changes the source. Nested children are not cloned, so
        /// they keep their original Id values.
        /// </summary>
        public AnimationSaveInfo Clone()
        {
            // 先浅克隆
            AnimationSaveInfo animationSaveInfo = (AnimationSaveInfo) MemberwiseClone();
            // 再超级浅克隆（只覆盖诸如Guid之类的不可复制的唯一标识符）
            animationSaveInfo.Id = Guid.NewGuid().ToString();
            // The copy's Id is a new GUID string even when the source's Id was null, so a cloned
            // record always has an identity.
            return animationSaveInfo;
        }
    }

    /// <summary>
    /// Stored as an animation's AnimationAudio member. It holds only a sound name and its source,
    /// and its contract declares no identifying member, unlike AnimationSaveInfo.
    /// </summary>
    [SaveInfoContract("AnimationAudioSaveInfo", Description = "动画音效")]
    public class AnimationAudioSaveInfo : SaveInfo
    {
        [SaveInfoMember("Name", Description = "音效名称")]
        public string? Name { get; set; }

        /// <summary>
        /// Uri here is the storage library's Uri through the alias at the top of the file, not
        /// System.Uri.
        /// </summary>
        [SaveInfoMember("Source", Description = "音效路径")]
        public Uri? Source { get; set; }
    }
}
