/*
 * Groups child animations that play in parallel and presents them as a single animation. Begin
 * starts every child without audio, plays the composite's own audio once, and tracks the running
 * children in _playingList. Each child's Completed event removes it from the list, and the
 * composite completes when the list is empty. Property changes on the composite, except Audio, are
 * copied by reflection to same-named public properties of every child. Persistence stores each
 * child's save info with a type key and recreates the children from it on load.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// 一个组合动画
    /// </summary>
    public class ComposedAnimation : Animation
    {
        #region 子动画集合

        /// <summary>
        /// 获取或设置子动画集合
        /// </summary>
        public ObservableCollection<IAnimation> Children { get; set; }

        #endregion

        #region 播放列表

        /// <summary>
        /// 播放列表
        /// </summary>
        private readonly List<IAnimation> _playingList = new List<IAnimation>();
        #endregion

        #region ComposedAnimation()

        /// <summary>
        /// 初始化类<see cref="ComposedAnimation"/>的新实例。
        /// </summary>
        internal ComposedAnimation()
        {
            Initialize();
        }

        #endregion

        #region ComposedAnimation(UIElement owner)

        /// <summary>
        /// 初始化类<see cref="ComposedAnimation"/>的新实例。
        /// </summary>
        /// <param name="owner">此动画的所有者</param>
        protected ComposedAnimation(UIElement owner) : base(owner)
        {
            Initialize();
        }

        #endregion

        #region 当属性改变时

        /// <summary>
        /// 当属性改变时
        /// </summary>
        /// <param name="sender">事件的发送者</param>
        /// <param name="e">事件附加参数</param>
        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Audio stays with the composite, which plays it itself, so children never receive it.
            if (e.PropertyName == nameof(Audio)) return;
            foreach (var animation in this.Children)
            {
                // Reads the changed property from this instance by name. For example, setting
                // Duration to 800 ms writes 800 ms into each child's Duration, where the child's
                // own setter may still clamp it.
                var value = this.GetType().GetProperty(e.PropertyName).GetValue(this);
                // Children without a public property of that name are skipped.
                var resultProp = animation.GetType().GetProperties().FirstOrDefault(p => p.Name == e.PropertyName);
                resultProp?.SetValue(animation, value);
            }
        }

        #endregion

        #region 获取存储信息

        /// <summary>
        /// 获取存储信息
        /// </summary>
        /// <returns></returns>
        protected override AnimationSaveInfo GetSaveInfoData()
        {
            var saveInfo = base.GetSaveInfoData();
            saveInfo.Children = new List<AnimationSaveInfo>();

            foreach(var child in this.Children)
            {
                var childSaveInfo = child.GetSaveInfo();
                // The type key lets SaveInfoProvider recreate the right concrete child type on
                // load.
                childSaveInfo.Type = SaveInfoProvider.GetAnimationTypeKey(child);
                saveInfo.Children.Add(childSaveInfo);
            }

            return saveInfo;
        }
        #endregion

        #region 从存储信息中恢复设置

        /// <summary>
        /// 从存储信息中恢复设置
        /// </summary>
        /// <param name="saveInfo">存储信息</param>
        protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
            // 清空当前所有子集
            this.Children.Clear();

            // 创建子控件
            foreach(var childSaveInfo in saveInfo.Children)
            {
                // Each child gets the composite's Owner and EasingFunction before its own saved
                // settings are applied. saveInfo.Children must not be null here.
                var child = SaveInfoProvider.CreateAnimation(childSaveInfo);
                child.Owner = this.Owner;
                child.EasingFunction = this.EasingFunction;
                SaveInfoProvider.SetSaveInfo(child, childSaveInfo);
                this.Children.Add(child);
            }
        }

        #endregion
        
        #region 开始

        /// <summary>
        /// 开始播放动画
        /// </summary>
        public override void Begin()
        {
            this.Begin(true);
        }

        private void Begin(bool isNeedAudio)
        {
            this._playingList.Clear();
            foreach (var animation in this.Children)
            {
                // Removing before adding keeps at most one subscription per child when Begin is
                // called repeatedly.
                animation.Completed -= this.Animation_Completed;
                animation.Completed += this.Animation_Completed;
                this._playingList.Add(animation);

                // All children start together, and none of them plays its own audio.
                animation.BeginWithoutAudio();
            }

            if(isNeedAudio) this.PlayAudio();
            // With no children the composite completes immediately.
            this._isAnimating = this._playingList.Any();
            // base.OnCompleted raises Completed directly; _isAnimating is already false at this
            // point.
            if (!this._isAnimating) base.OnCompleted();
        }
        #endregion

        #region 停止动画

        /// <summary>
        /// 停止动画
        /// </summary>
        public override void Stop()
        {
            this.StopAudio();
            // Audio is stopped even when nothing is playing.
            if (!this._isAnimating) return;

            foreach (var animation in this.Children)
            {
                animation.Stop();
            }

            this.OnCompleted();
        }

        #endregion

        #region 开始(无音频)

        /// <summary>
        /// 开始播放动画(无音频)
        /// </summary>
        public override void BeginWithoutAudio()
        {
            this.Begin(false);
        }

        #endregion

        protected override void OnCompleted()
        {
            // Completed handlers run while _isAnimating is still true.
            base.OnCompleted();
            this._isAnimating = false;
        }

        #region 初始化

        /// <summary>
        /// 初始化
        /// </summary>
        private void Initialize()
        {
            this.Children = new ObservableCollection<IAnimation>();
            // Subscribed after the base constructor has set Duration and the ratios, so those
            // defaults are not forwarded while Children is still empty.
            this.PropertyChanged += OnPropertyChanged;
        }

        #endregion

        #region 子动画播放完成时

        /// <summary>
        /// 子动画播放完成时
        /// </summary>
        /// <param name="sender">事件的发送者</param>
        /// <param name="e">附加参数</param>
        private void Animation_Completed(object sender, System.EventArgs e)
        {
            var animation = (IAnimation)sender;
            // Each child is unsubscribed once it finishes, so a later solo run of that child does
            // not touch this composite.
            animation.Completed -= this.Animation_Completed;
            this._playingList.Remove(animation);

            // E.g. with three children the composite completes on the third Completed, in whatever
            // order they finish.
            if (!this._playingList.Any()) this.OnCompleted();
        }

        #endregion

        #region 指示动画播放中
        private bool _isAnimating;
        #endregion
    }
}
