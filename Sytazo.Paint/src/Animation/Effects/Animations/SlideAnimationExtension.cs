/*
 * Keeps one ordered list of the animations found on a slide's elements, together with a matching
 * list of animation ids that is what gets saved and restored. Attached hooks the slide's load,
 * element-added and element-removed events and each element's animation collection. Additions,
 * removals, replacements and resets on any element then reach the shared list through
 * InsertAnimation, RemoveAnimationByOrder, UpdateAnimation and ReorderAnimations. The id list sets
 * the order: a new animation is appended to both lists and then moved to the position its id
 * holds. Every change to the shared list renumbers the animations by their 1-based position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Sytazo.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;
using Sytazo.Storage;

namespace Sytazo.Paint.Animation.Effects.Animations
{
    /// <summary>
    ///     Slide的动画扩展
    /// </summary>
    public class SlideAnimationExtension : IExtension<Slide>, INotifyPropertyChanged, IExtensionSavable<SlideSaveInfo>
    {
        /// <summary>
        ///     动画列表
        /// </summary>
        private readonly ReadOnlyObservableCollection<IAnimation> animations;

        /// <summary>
        /// Writable list behind the read-only Animations view; every change goes through it, and
        /// its CollectionChanged handler keeps the animation numbers in step.
        /// </summary>
        private readonly ObservableCollection<IAnimation> animationList;

        /// <summary>
        ///     所有者
        /// </summary>
        private Slide slide;

        /// <summary>
        ///     动画顺序，用于保存（因为序列化动画对象的时候，可能会破坏动画的父类关系）
        /// </summary>
        private List<string> animationOrders;

        /// <summary>
        ///     初始化SlideAnimationManager的实例
        /// </summary>
        public SlideAnimationExtension()
        {
            this.animationOrders = new List<string>();
            this.animationList = new ObservableCollection<IAnimation>();
            // Renumbers every non-null animation after any change, so numbers follow list position
            // from 1; e.g. moving the third animation to the front gives it 1 and shifts the
            // former first two to 2 and 3. A move done as Remove then Insert fires this twice.
            this.animationList.CollectionChanged += delegate(object sender, NotifyCollectionChangedEventArgs args)
            {
                foreach (var animation in this.animationList.Where(x => ((x != null))))
                {
                    int index = this.animationList.IndexOf(animation);
                    AnimationExtension.SetNumber(animation, index + 1);
                }
            };

            // The wrapper follows animationList live, so callers see every later change but cannot
            // edit the list.
            animations = new ReadOnlyObservableCollection<IAnimation>(animationList);
        }

        /// <summary>
        ///     动画列表
        /// </summary>
        public ReadOnlyObservableCollection<IAnimation> Animations
        {
            get { return this.animations; }
        }

        /// <inheritdoc />
        public void Attached(Slide owner)
        {
            // The slide is needed by the Reset branch of OnAnimationsChanged and by
            // LoadAllElementsAnimations, which does nothing while it is null.
            this.slide = owner;

            // 添加所有动画
            this.RegisterAnimationEvents(owner.Elements);
            // Rebuilds the list from the saved id order only; element animations whose ids are not
            // in animationOrders are not added by this call.
            this.LoadAllElementsAnimations();

            // 监听元素添加和移除的事件
            owner.SlideLoaded -= OnSlideLoaded;
            // Unsubscribing before subscribing keeps a repeated Attached from hooking the same
            // handler twice.
            owner.SlideLoaded += OnSlideLoaded;
            owner.ElementsAdded -= Slide_ElementsAdded;
            owner.ElementsAdded += Slide_ElementsAdded;
            owner.ElementsRemoved -= Slide_ElementsRemoved;
            owner.ElementsRemoved += Slide_ElementsRemoved;
        }

        /// <inheritdoc />
        public void Detached(Slide owner)
        {
            // Only the handlers are removed; the slide reference and both lists keep their
            // contents.
            this.UnregisterAnimationEvents(owner.Elements);
            owner.SlideLoaded -= OnSlideLoaded;
            owner.ElementsAdded -= Slide_ElementsAdded;
            owner.ElementsRemoved -= Slide_ElementsRemoved;
        }

        /// <inheritdoc />
        public void GetSaveInfo(ref SlideSaveInfo saveInfo)
        {
            // 将动画顺序写入到存储
            saveInfo.AnimationOrders = animationOrders.ToList();
        }

        /// <inheritdoc />
        public void SetSaveInfo(SlideSaveInfo saveInfo)
        {
            // 将序列化时存储的动画顺序保存到到轻提纲中，等加载完元素和动画的时候，再行重构顺序
            animationOrders = saveInfo.AnimationOrders?.ToList() ?? new List<string>();
            // 应用时间顺序
            ReorderAnimations();
        }

        /// <inheritdoc />
        public void MoveAnimation(int oldIndex, int newIndex)
        {
            // Both lists are checked because they can differ in length, and the index is used in
            // each.
            if (oldIndex < 0 || oldIndex >= animationOrders.Count || oldIndex >= animationList.Count)
                throw new ArgumentOutOfRangeException(nameof(oldIndex));

            if (newIndex < 0 || newIndex >= animationOrders.Count || newIndex >= animationList.Count)
                throw new ArgumentOutOfRangeException(nameof(newIndex));

            // 先处理id列表
            var id = this.animationOrders[oldIndex];
            // Remove deletes the first entry equal to the id, then Insert places it at newIndex in
            // the shortened list, so moving 0 to 2 in [a,b,c] gives [b,c,a].
            this.animationOrders.Remove(id);
            this.animationOrders.Insert(newIndex, id);

            // 再处理动画列表
            var animation = this.animationList[oldIndex];
            this.animationList.Remove(animation);
            this.animationList.Insert(newIndex, animation);

        }

        public void MoveAnimations(IList<int> oldIndexes, int newIndex)
        {
            if (oldIndexes == null)
                throw new ArgumentNullException(nameof(oldIndexes));

            if (oldIndexes.Any(x => x < 0 || x >= this.animationOrders.Count || x >= this.animationList.Count))
                throw new ArgumentOutOfRangeException(nameof(oldIndexes));

            // Unlike MoveAnimation, newIndex may equal the count, which puts the moved animations
            // at the end.
            if (newIndex < 0 || newIndex > this.animationOrders.Count || newIndex > this.animationList.Count)
                throw new ArgumentOutOfRangeException(nameof(newIndex));

            // 保存要移动的动画
            var animationsToMove = oldIndexes.Select(x => this.animationList[x]).ToList();
            // Items are captured before anything is removed, because removal shifts the positions
            // that oldIndexes refers to.
            var idsToMove = oldIndexes.Select(x => this.animationOrders[x]).ToList();

            // 计算插入位置的偏移量
            var removedBeforeNewIndex = oldIndexes.Count(x => x < newIndex);
            // newIndex refers to the list before removal; subtracting the moved items that sat
            // before it gives the same spot in the shortened list. Example: [A,B,C,D,E],
            // oldIndexes [0,2], newIndex 4: two lie before 4, so the insert point is 2 in [B,D,E].
            var adjustedNewIndex = newIndex - removedBeforeNewIndex;

            // 移除要移动的动画
            foreach (var id in idsToMove)
            {
                this.animationOrders.Remove(id);
            }
            foreach (var animation in animationsToMove)
            {
                this.animationList.Remove(animation);
            }

            // 从后往前插入，保持原有顺序
            for (int i = idsToMove.Count - 1; i >= 0; i--)
            {
                // Inserting the last item first at one fixed index leaves the items in the order
                // of oldIndexes; in the example, C then A at 2 gives [B,D,A,C,E].
                this.animationOrders.Insert(adjustedNewIndex, idsToMove[i]);
            }
            for (int i = animationsToMove.Count - 1; i >= 0; i--)
            {
                this.animationList.Insert(adjustedNewIndex, animationsToMove[i]);
            }
        }
        
        /// <summary>
        /// 在Slide加载时记载一级目录中的元素。
        /// </summary>
        private void OnSlideLoaded(object sender, SlideRoutedEventArgs e)
        {
            // 记载父级中的元素。
            foreach (var element in e.Slide.Elements)
            {
                // Registering again is harmless because the single-element overload removes the
                // handler before adding it.
                this.RegisterAnimationEvents(element);
                this.LoadElementAnimations(element);
            }
        }

        private void Slide_ElementsAdded(object sender, RoutedCollectionChangedEventArgs<Element> e)
        {
            foreach (Element element in e.Items)
            {
                this.RegisterAnimationEvents(element);
                this.LoadElementAnimations(element);
            }
        }

        private void Slide_ElementsRemoved(object sender, RoutedCollectionChangedEventArgs<Element> e)
        {
            foreach (Element element in e.Items)
            {
                this.UnregisterAnimationEvents(element);
                // The handler is removed first, so later changes to this element's collection no
                // longer reach OnAnimationsChanged; then its animations leave both lists.
                this.UnloadElementAnimations(element);
            }
        }

        /// <summary>
        ///     注册动画列表改变事件
        /// </summary>
        /// <param name="elements">元素列表</param>
        private void RegisterAnimationEvents(IEnumerable<Element> elements)
        {
            foreach (Element element in elements)
            {
                this.UnregisterAnimationEvents(element);
                this.RegisterAnimationEvents(element);
            }
        }

        private void UnregisterAnimationEvents(IEnumerable<Element> elements)
        {
            foreach (Element element in elements)
            {
                this.UnregisterAnimationEvents(element);
            }
        }

        private void RegisterAnimationEvents(Element element)
        {
            element.GetAnimations().CollectionChanged -= this.OnAnimationsChanged;
            element.GetAnimations().CollectionChanged += this.OnAnimationsChanged;
        }

        private void UnregisterAnimationEvents(Element element)
        {
            element.GetAnimations().CollectionChanged -= this.OnAnimationsChanged;
        }

        private void OnAnimationsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Add appends each new animation and then lets ReorderAnimations move those whose id
            // is already in the saved order. A Move on an element's collection matches no branch
            // and leaves the shared list unchanged.
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null)
            {
                // 每次添加元素后，都重排
                foreach (var animation in e.NewItems.OfType<IAnimation>())
                {
                    this.InsertAnimation(animation);
                }
                this.ReorderAnimations();
            }
            // 删除
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
            {
                foreach (var animation in e.OldItems.OfType<IAnimation>())
                {
                    // Each animation and its first matching id are dropped; the rest keep their
                    // relative order, so no reorder follows.
                    this.RemoveAnimationByOrder(animation);
                }
            }
            // 替代，相比于其它，这个不影响
            else if (e.Action == NotifyCollectionChangedAction.Replace && e.OldItems != null && e.NewItems != null)
            {
                var oldAnimation = e.OldItems.OfType<IAnimation>().FirstOrDefault();
                var newAnimation = e.NewItems.OfType<IAnimation>().FirstOrDefault();
                
                // Only the first old and first new item are used; the new animation takes the old
                // one's position in the id list.
                this.UpdateAnimation(oldAnimation, newAnimation);
                this.ReorderAnimations();
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // 如果重置，需要判断一下情况：
                // 1. 元素刚添加，或者删除了，动画集合重置了
                // 2. 元素动画列表整体重置了
                var animations = new List<IAnimation>();

                // Reset carries no item lists, so the current animations of all slide elements are
                // gathered and compared with the shared list; this needs slide to have been set by
                // Attached.
                slide.Elements.ForEach(x => animations.AddRange(x.GetAnimations()));

                // 如果我们注册中的动画不属于任何我们监测的元素内，则说明是整体解决的
                var toRemove = this.animationList.ToArray().Where(animation => !animations.Contains(animation));
                foreach (var animation in toRemove)
                {
                    // This branch only removes animations no element holds any more; animations
                    // newly present on an element are not added here.
                    this.RemoveAnimationByOrder(animation);
                }
            }
        }

        /// <summary>
        ///     查询所有动画
        /// </summary>
        private void LoadAllElementsAnimations()
        {
            if (this.slide == null)
            {
                return;
            }

            // Clearing first makes the saved id order the only source of position; each id takes
            // the first element animation with that id, and ids with no match are skipped.
            this.animationList.Clear();
            List<IAnimation> allElementAnimations = this.slide.Elements.SelectMany(e => (IEnumerable<IAnimation>) e.GetAnimations())
                .ToList();
            foreach (string order in animationOrders)
            {
                IAnimation animation = allElementAnimations.FirstOrDefault(x => x.GetId() == order);
                if (animation != null)
                {
                    this.animationList.Add(animation);
                }
            }
            
            // 再检查一遍index的列表中存在的动画，如果存在了id，却没有动画，那么直接删次ID
            foreach (var order in this.animationOrders.ToArray().Where(order => animationList.All(x => x.GetId() != order)))
            {
                // Ids left without a loaded animation are dropped so the two lists line up; the
                // array copy lets the loop remove from animationOrders while enumerating.
                this.animationOrders.Remove(order);
            }
        }

        /// <summary>
        ///     查询元素的动画
        /// </summary>
        private void LoadElementAnimations(Element element)
        {
            // Null entries are skipped; new animations land at the end of both lists, and
            // ReorderAnimations then moves those with saved ids into place.
            element.GetAnimations().Where(x => x != null).ForEach(this.InsertAnimation);
            this.ReorderAnimations();
        }

        /// <summary>
        ///     从列表中移除
        /// </summary>
        /// <param name="element">元素</param>
        private void UnloadElementAnimations(Element element)
        {
            element.GetAnimations().ForEach(this.RemoveAnimationByOrder);
        }

        /// <summary>
        ///     重新排序
        /// </summary>
        private void ReorderAnimations()
        {
            // An id's position in animationOrders is the target position in animationList, and
            // IndexOf gives the first position of a repeated id. Example: orders [b,a], list
            // [a,b]: b's target is 0, so b moves to the front giving [b,a], and a is then already
            // at 1.
            foreach (var order in animationOrders)
            {
                int index = this.animationOrders.IndexOf(order);
                var animation = this.animationList.FirstOrDefault(x => x.GetId() == order);
                if (animation != null && this.animationList.IndexOf(animation) != index)
                {
                    // 小于数量，则可以重排，否则直接添加
                    if (index < this.animationList.Count)
                    {
                        this.animationList.Remove(animation);
                        this.animationList.Insert(index, animation);
                    }
                    else
                    {
                        this.animationList.Remove(animation);
                        this.animationList.Add(animation);
                    }
                }
            }
        }

        /// <summary>
        ///     将一个动画插入到某个位置
        /// </summary>
        /// <param name="animation">动画</param>
        private void InsertAnimation(IAnimation animation)
        {
            // 添加动画，理论上，动画是不可能重复的
            if (!this.animationList.Contains(animation))
            {
                // Appended at the end; the callers that need a fixed position run
                // ReorderAnimations afterwards.
                this.animationList.Add(animation);
            }
            // A new id goes to the end of the order, so a fresh animation keeps the last place
            // after a reorder.
            if (!this.animationOrders.Contains(animation.GetId()))
            {
                this.animationOrders.Add(animation.GetId());
            }
        }

        /// <summary>
        ///     从列表中移除
        /// </summary>
        /// <param name="animation">动画</param>
        private void RemoveAnimationByOrder(IAnimation animation)
        {
            if (this.animationList.Contains(animation))
            {
                this.animationList.Remove(animation);
            }
            // Only the first matching id is removed; IndexOf returns -1 for an absent id, which
            // the range check skips.
            var index = this.animationOrders.IndexOf(animation.GetId());
            if (index >= 0 && index < this.animationOrders.Count)
            {
                this.animationOrders.RemoveAt(index);
            }
        }

        /// <summary>
        ///     更新动画
        /// </summary>
        /// <param name="oldAnimation">旧的动画</param>
        /// <param name="newAnimation">新的动画</param>
        private void UpdateAnimation(IAnimation? oldAnimation, IAnimation? newAnimation)
        {
            // 索引的位置
            var index = this.animationOrders.Count;
            // 如果老的动画不为空，先移除
            if (oldAnimation != null)
            {
                // index starts at the end of the id list, so with no old animation the new one is
                // appended; with an old one it becomes that id's position, or -1 when the id is
                // absent.
                var id = oldAnimation.GetId();
                index = this.animationOrders.IndexOf(id);
                if (index >= 0 && index < this.animationOrders.Count)
                {
                    this.animationOrders.RemoveAt(index);
                }
                // 移除所有ID相同的动画，动画列表有可能和ID列表的数量不一致，所以全部移除
                var toRemove = this.animationList.Where(x => x.GetId() == id).ToArray();
                foreach (var animation in toRemove)
                {
                    this.animationList.Remove(animation);
                }
            }

            // 如果新动画不为空，添加
            if (newAnimation != null)
            {
                var newId = newAnimation.GetId();
                // 如果老动画存在，则替代老动画索引所有相关内容
                if (index >= 0)
                {
                    // The new id takes the old id's slot; e.g. replacing b in [a,b,c] with d gives
                    // index 1 and [a,d,c]. The animation goes to the same index, or to the end
                    // when the list is shorter.
                    this.animationOrders.Insert(index, newId);
                    if (index < this.animationList.Count)
                    {
                        this.animationList.Insert(index, newAnimation);
                    }
                    else
                    {
                        this.animationList.Add(newAnimation);
                    }
                }
                // 如果新动画不存在，则：
                // 1. 如果新动画不存在在动画列表中，则添加key到列表
                // 2. 如果新动画不存在在新动画的列表中，则添加动画到列表
                else
                {
                    // 条件：
                    // 1. ID列表里面没有，动画列表肯定也没有
                    // 2. ID列表里面有，但是动画列表里面没有（这个可以用来修复不一致的问题）
                    if (this.animationList.All(x => x.GetId() != newId))
                    {
                        // Reached only when the old id was not found; the new animation is
                        // appended to both lists unless one with its id is already loaded.
                        this.animationOrders.Add(newId);
                        this.animationList.Add(newAnimation);
                    }
                }
            }
        }

        /// <summary>
        /// PropertyChanged事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 属性发生改变通知
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
