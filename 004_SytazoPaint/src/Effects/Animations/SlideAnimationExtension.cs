/*
 * Keeps one slide's animation sequence as two parallel lists: a list of animation ids that is
 * saved and restored, and an observable list of animation objects that callers read through the
 * read-only Animations view. Attached loads the animations of the current elements in saved-id
 * order and subscribes to slide events and to each element's animation collection. Those handlers
 * add, remove or replace entries in both lists and then call ReorderAnimations to put the objects
 * back in id order. MoveAnimation and MoveAnimations edit both lists the same way so they stay
 * aligned, and every change to the object list renumbers each animation from 1.
 */
namespace Sytazo.Paint.Effects.Animations
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using Sytazo.Linq;
    using Sytazo.Paint.Effects.Animations.Interactivity;
    using Sytazo.Paint.Resources;
    using Sytazo.Storage;

    /// <summary>
    /// 表示幻灯的动画扩展信息。
    /// </summary>
    public class SlideAnimationExtension : IExtension<Slide>, INotifyPropertyChanged, IExtensionSavable<SlideSaveInfo>
    {
        #region Fields
        /// <summary>
        /// 表示拥有当前动画扩展的幻灯。
        /// </summary>
        private Slide _slide;

        /// <summary>
        /// 表示当前动画对象的排列顺序，依次为动画对象的 ID。
        /// </summary>
        private List<string> _orders = new List<string>();

        /// <summary>
        /// 表示动画序列的内部集合。
        /// </summary>
        /// <remarks>
        /// 此集合与 <see cref="_orders"/> 实际应当总是保持一致。
        /// </remarks>
        private readonly ObservableCollection<IAnimation> _animations = new ObservableCollection<IAnimation>();

        #endregion

        #region Constructors/Destructors

        /// <summary>
        /// 初始化 <see cref="SlideAnimationExtension"/> 类的新实例。
        /// </summary>
        public SlideAnimationExtension()
        {
            // Renumbers after every change: each non-null animation gets its position plus one, so
            // after the third of three items is moved to the front the numbers read 1, 2, 3 again
            // in the new order. IndexOf finds the first match, so an object listed twice gets the
            // same number both times.
            this._animations.CollectionChanged += (sender, args) =>
            {
                foreach (var element in this._animations.Where(x => x != null))
                {
                    var index = this._animations.IndexOf(element);
                    AnimationExtension.SetNumber(element, index + 1);
                }
            };

            // The read-only wrapper shows the same list to callers without letting them add or
            // remove items, so changes must go through this class's methods.
            this.Animations = new ReadOnlyObservableCollection<IAnimation>(this._animations);
        }

        #endregion

        #region Properties/Indexers/Events

        /// <summary>
        /// 获取该幻灯的动画集合。
        /// </summary>
        public ReadOnlyObservableCollection<IAnimation> Animations { get; }

        #endregion

        #region Interface Implementations

        /// <summary>
        /// 当前扩展被附加到指定的幻灯元素上时发生。
        /// </summary>
        /// <param name="owner">向其附加当前扩展的幻灯。</param>
        public void Attached(Slide owner)
        {
            // The slide is stored first because LoadAllElementsAnimations and the Reset branch of
            // OnAnimationsChanged read it.
            this._slide = owner;
            this.RegisterAnimationEvents(owner.Elements);
            // Only animations whose id already appears in _orders are loaded here; others are
            // added only when OnSlideLoaded or Slide_ElementsAdded runs for their element.
            this.LoadAllElementsAnimations();
            // Each handler is removed before it is added, so attaching twice to the same slide
            // does not subscribe it twice.
            owner.SlideLoaded -= this.OnSlideLoaded;
            owner.SlideLoaded += this.OnSlideLoaded;
            owner.ElementsAdded -= this.Slide_ElementsAdded;
            owner.ElementsAdded += this.Slide_ElementsAdded;
            owner.ElementsRemoved -= this.Slide_ElementsRemoved;
            owner.ElementsRemoved += this.Slide_ElementsRemoved;
        }

        /// <summary>
        /// 当前扩展被从指定的幻灯元素上移除时发生。
        /// </summary>
        /// <param name="owner">从中移除当前扩展的幻灯。</param>
        public void Detached(Slide owner)
        {
            // Only unsubscribes; both lists and the stored slide are left as they are.
            this.UnregisterAnimationEvents(owner.Elements);
            owner.SlideLoaded -= this.OnSlideLoaded;
            owner.ElementsAdded -= this.Slide_ElementsAdded;
            owner.ElementsRemoved -= this.Slide_ElementsRemoved;
        }

        /// <summary>
        /// 获取当前对象的存储信息。
        /// </summary>
        /// <param name="saveInfo">接收存储信息。</param>
        public void GetSaveInfo(ref SlideSaveInfo saveInfo)
        {
            // ToList hands out a new list, so later edits to the save info and to this extension
            // do not affect each other.
            saveInfo.AnimationOrders = this._orders.ToList();
        }

        /// <summary>
        /// 将当前对象的存储信息赋值到当前实体中。
        /// </summary>
        /// <param name="saveInfo">存储信息。</param>
        public void SetSaveInfo(SlideSaveInfo saveInfo)
        {
            // A missing order list becomes empty rather than null, so later loops over _orders
            // need no null check.
            this._orders = saveInfo.AnimationOrders?.ToList() ?? new List<string>();

            // Only reorders animations already loaded; ids with no loaded animation stay in
            // _orders and take effect once their animation is inserted.
            this.ReorderAnimations();
        }

        /// <summary>
        /// 移动指定索引的动画至新的索引位置。
        /// </summary>
        /// <param name="oldIndex">原索引。</param>
        /// <param name="newIndex">新索引。</param>
        /// <remarks>
        /// 索引必须大于等于 0 且小于动画总数量。
        /// </remarks>
        /// <exception cref="ArgumentOutOfRangeException">
        /// 索引无效时引发异常。
        /// </exception>
        public void MoveAnimation(int oldIndex, int newIndex)
        {
            // The index must be valid in both lists.
            if (oldIndex < 0 || oldIndex >= this._orders.Count || oldIndex >= this._animations.Count)
            {
                throw new ArgumentOutOfRangeException("oldIndex");
            }

            if (newIndex < 0 || newIndex >= this._orders.Count || newIndex >= this._animations.Count)
            {
                throw new ArgumentOutOfRangeException("newIndex");
            }

            // The id and the animation at the same index move to the same new index, so position i
            // in _orders keeps naming the animation at position i. newIndex counts after removal:
            // moving index 0 to 2 in [A,B,C] gives [B,C,A].
            var order = this._orders[oldIndex];
            this._orders.Remove(order);
            this._orders.Insert(newIndex, order);

            var animation = this._animations[oldIndex];
            this._animations.Remove(animation);
            this._animations.Insert(newIndex, animation);
        }

        /// <summary>
        /// 将指定的一组索引的动画移动至以新的索引为起始的位置。
        /// </summary>
        /// <param name="oldIndexes">原索引集合。</param>
        /// <param name="newIndex">新索引。</param>
        public void MoveAnimations(IList<int> oldIndexes, int newIndex)
        {
            if (oldIndexes == null)
            {
                throw new ArgumentNullException("oldIndexes");
            }

            // Every old index must be valid in both lists.
            if (oldIndexes.Any(x => x < 0 || x >= this._orders.Count || x >= this._animations.Count))
            {
                throw new ArgumentOutOfRangeException("oldIndexes");
            }

            // Unlike MoveAnimation, newIndex may equal the count, meaning after the last
            // animation.
            if (newIndex < 0 || newIndex > this._orders.Count || newIndex > this._animations.Count)
            {
                throw new ArgumentOutOfRangeException("newIndex");
            }

            // 将要移动的动画集合
            var movingAnimations = oldIndexes.Select(x => this._animations[x]).ToList();
            // 将要移动的动画排列顺序集合
            var movingOrders = oldIndexes.Select(x => this._orders[x]).ToList();
            // 在新的索引之前移动的动画个数（这些动画会使新的索引发生变化）
            var beforeIndexCount = oldIndexes.Count(x => x < newIndex);
            // 在移动之前必须将索引调整到正确位置。
            newIndex = newIndex - beforeIndexCount;

            // 移除将要移动的动画
            foreach (var order in movingOrders)
            {
                this._orders.Remove(order);
            }

            foreach (var animation in movingAnimations)
            {
                this._animations.Remove(animation);
            }

            // 倒序插入才能保持动画原本顺序不变
            for (var i = movingOrders.Count - 1; i >= 0; i--)
            {
                // Example: for [a,b,c,d,e], moving indexes 0 and 1 to 4 gives a shift of 2, so
                // newIndex becomes 2; after removal the list is [c,d,e], and inserting b then a at
                // 2 gives [c,d,a,b,e], with the block landing just before the item that was at
                // index 4.
                this._orders.Insert(newIndex, movingOrders[i]);
            }

            for (var i = movingAnimations.Count - 1; i >= 0; i--)
            {
                // The animations are inserted in the same reverse order as the ids so both lists
                // end in step; each insert fires CollectionChanged and renumbers.
                this._animations.Insert(newIndex, movingAnimations[i]);
            }
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// 当幻灯片已加载时发生。
        /// </summary>
        /// <param name="sender">事件源。</param>
        /// <param name="e">事件数据。</param>
        private void OnSlideLoaded(object sender, SlideRoutedEventArgs e)
        {
            // Each element of the loaded slide is hooked and its animations merged in, followed by
            // a reorder by saved id.
            foreach (var element in e.Slide.Elements)
            {
                this.RegisterAnimationEvents(element);
                this.LoadElementAnimations(element);
            }
        }

        /// <summary>
        /// 当向幻灯中添加新元素时发生。
        /// </summary>
        /// <param name="sender">事件源。</param>
        /// <param name="e">事件数据。</param>
        private void Slide_ElementsAdded(object sender, RoutedCollectionChangedEventArgs<Element> e)
        {
            // New elements are hooked so later edits to their animation lists are tracked, and
            // their current animations are added at once.
            foreach (var element in e.Items)
            {
                this.RegisterAnimationEvents(element);
                this.LoadElementAnimations(element);
            }
        }

        /// <summary>
        /// 当向幻灯中移除元素时发生。
        /// </summary>
        /// <param name="sender">事件源。</param>
        /// <param name="e">事件数据。</param>
        private void Slide_ElementsRemoved(object sender, RoutedCollectionChangedEventArgs<Element> e)
        {
            // Removed elements are unhooked before their animations are dropped from both lists,
            // so no further change on them reaches this extension.
            foreach (var element in e.Items)
            {
                this.UnregisterAnimationEvents(element);
                this.UnloadElementAnimations(element);
            }
        }

        /// <summary>
        /// 为幻灯对象的所有子对象注册动画相关的事件处理程序。
        /// </summary>
        /// <param name="elements">元素集合。</param>
        private void RegisterAnimationEvents(IEnumerable<Element> elements)
        {
            // Together with the removal inside the single-element overload, this leaves each
            // element's collection with one subscription however often it runs.
            foreach (var element in elements)
            {
                this.UnregisterAnimationEvents(element);
                this.RegisterAnimationEvents(element);
            }
        }

        /// <summary>
        /// 为幻灯对象的所有子对象移除动画相关的事件处理程序。
        /// </summary>
        /// <param name="elements">元素集合。</param>
        private void UnregisterAnimationEvents(IEnumerable<Element> elements)
        {
            foreach (var element in elements)
            {
                this.UnregisterAnimationEvents(element);
            }
        }

        /// <summary>
        /// 为元素对象注册动画相关的事件处理程序。
        /// </summary>
        /// <param name="element">元素。</param>
        private void RegisterAnimationEvents(Element element)
        {
            element.GetAnimations().CollectionChanged -= this.OnAnimationsChanged;
            element.GetAnimations().CollectionChanged += this.OnAnimationsChanged;
        }

        /// <summary>
        /// 为元素对象移除动画相关的事件处理程序。
        /// </summary>
        /// <param name="element">元素。</param>
        private void UnregisterAnimationEvents(Element element)
        {
            element.GetAnimations().CollectionChanged -= this.OnAnimationsChanged;
        }

        /// <summary>
        /// 当元素对象的动画发生变化时会引发该事件。
        /// </summary>
        /// <param name="sender">事件源。</param>
        /// <param name="e">事件数据。</param>
        private void OnAnimationsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Added animations are appended to both lists if absent, then moved to their saved
            // positions; ids not saved before stay at the end.
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null)
            {
                foreach (var animation in e.NewItems.OfType<IAnimation>())
                {
                    this.InsertAnimation(animation);
                }

                this.ReorderAnimations();
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
            {
                // Removed animations leave both lists; no reorder is needed because removal keeps
                // the remaining relative order.
                foreach (var animation in e.OldItems.OfType<IAnimation>())
                {
                    this.RemoveAnimationByOrder(animation);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace && e.OldItems != null && e.NewItems != null)
            {
                // Only the first old item and the first new item of a replace are used.
                var oldAnimation = e.OldItems.OfType<IAnimation>().FirstOrDefault();
                var newAnimation = e.NewItems.OfType<IAnimation>().FirstOrDefault();
                this.UpdateAnimation(oldAnimation, newAnimation);

                this.ReorderAnimations();
            }
            else if (e.Action == NotifyCollectionChangedAction.Move && e.NewItems != null)
            {
                throw new NotImplementedException();
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // A reset carries no item lists, so the current animations of every slide element
                // are gathered and any listed animation not among them is removed; this branch
                // adds nothing new.
                var animations = new List<IAnimation>();
                this._slide.Elements.ForEach(x => animations.AddRange(x.GetAnimations()));

                // ToArray takes a copy so RemoveAnimationByOrder can change _animations during the
                // loop.
                foreach (var animation in this._animations.ToArray().Where(animation => !animations.Contains(animation)))
                {
                    this.RemoveAnimationByOrder(animation);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// 加载当前幻灯中所有子元素的动画。
        /// </summary>
        private void LoadAllElementsAnimations()
        {
            // Without an owner slide there are no elements to read, so nothing changes.
            if (this._slide == null)
            {
                return;
            }

            // The list is rebuilt from scratch; each Add fires renumbering.
            this._animations.Clear();
            
            // 从所有元素中获取所有的动画
            var animations = this._slide.Elements.SelectMany(e => e.GetAnimations()).ToList();

            // 首先根据当前保存的动画排列顺序排列
            foreach (var order in this._orders)
            {
                // An id with no matching animation is skipped here and deleted from _orders below.
                // Example: orders [x,y,z] where y has no animation yield animations [x,z] and
                // orders [x,z].
                var animation = animations.FirstOrDefault(x => x.GetId() == order);

                if (animation == null) continue;

                this._animations.Add(animation);
            }

            // 如果排列顺序中还有多余项则进行移除
            foreach (var order in this._orders.ToArray().Where(order => this._animations.All(x => x.GetId() != order)))
            {
                // The ToArray copy above lets this loop remove from _orders while enumerating.
                this._orders.Remove(order);
            }
        }

        /// <summary>
        /// 插入新的动画元素，根据当前的动画排列状态放到合适的位置。
        /// </summary>
        /// <param name="animation">要插入排序的动画。</param>
        private void InsertAnimation(IAnimation animation)
        {
            // Both checks make a second insert of the same animation a no-op; a new item goes to
            // the end of each list until ReorderAnimations moves it.
            if (!this._animations.Contains(animation))
            {
                this._animations.Add(animation);
            }

            if (!this._orders.Contains(animation.GetId()))
            {
                this._orders.Add(animation.GetId());
            }
        }

        /// <summary>
        /// 当一个元素被移除时，删除排列中与该元素相关的项。
        /// </summary>
        /// <param name="animation">要移除的动画。</param>
        private void RemoveAnimationByOrder(IAnimation animation)
        {
            if (this._animations.Contains(animation))
            {
                this._animations.Remove(animation);
            }

            // IndexOf returns -1 when the id is absent, which the range check turns into a no-op;
            // only the first matching id is removed.
            var index = this._orders.IndexOf(animation.GetId());

            if (index >= 0 && index < this._orders.Count)
            {
                this._orders.RemoveAt(index);
            }
        }

        /// <summary>
        /// 当元素对象加载动画时，更新当前排列中的动画。
        /// </summary>
        /// <param name="element">元素。</param>
        private void LoadElementAnimations(Element element)
        {
            // Null entries are skipped; the reorder afterward places the new items by saved id.
            element.GetAnimations().Where(x => x != null).ForEach(this.InsertAnimation);
            this.ReorderAnimations();
        }

        /// <summary>
        /// 当元素对象卸载动画时，更新当前排列中的动画。
        /// </summary>
        /// <param name="element">元素。</param>
        private void UnloadElementAnimations(Element element)
        {
            // Each animation of the element leaves both lists; no reorder follows since removals
            // keep the remaining order.
            element.GetAnimations().ForEach(this.RemoveAnimationByOrder);
        }

        /// <summary>
        /// 对当前的所有动画根据动画对象的 <see cref="IAnimation.GetId"/> 进行重新排列。
        /// </summary>
        private void ReorderAnimations()
        {
            // Walks the saved ids and moves the matching animation to that id's position, or to
            // the end when the position is past the animation count because earlier ids have no
            // loaded animation. Example: orders [B,A] with animations [A,B] move B to index 0,
            // giving [B,A]; A is then already at 1 and is skipped. _orders itself is not changed,
            // so enumerating it here is allowed.
            foreach (var order in this._orders)
            {
                var index = this._orders.IndexOf(order);
                var animation = this._animations.FirstOrDefault(a => a.GetId() == order);

                if (animation == null || this._animations.IndexOf(animation) == index)
                {
                    continue;
                }

                if (index < this._animations.Count)
                {
                    // Each Remove and Insert fires CollectionChanged and renumbers the list.
                    this._animations.Remove(animation);
                    this._animations.Insert(index, animation);
                }
                else
                {
                    this._animations.Remove(animation);
                    this._animations.Add(animation);
                }
            }
        }

        /// <summary>
        /// 用一个新的动画替换指定的动画。
        /// </summary>
        /// <param name="oldAnimation">被替换的动画。</param>
        /// <param name="newAnimation">替换后的动画。</param>
        private void UpdateAnimation(IAnimation oldAnimation, IAnimation newAnimation)
        {
            // Starting at the count means that with no old animation the new one is appended at
            // the end of both lists.
            var index = this._orders.Count;

            if (oldAnimation != null)
            {
                var id = oldAnimation.GetId();
                // index becomes -1 when the old id was never saved, which sends the new animation
                // to the else branch below.
                index = this._orders.IndexOf(id);

                if (index >= 0 && index < this._orders.Count)
                {
                    this._orders.RemoveAt(index);
                }

                // Every animation carrying the old id is removed, not only the first.
                var restAnimations = this._animations.Where(x => x.GetId() == id).ToArray();

                foreach (var x in restAnimations)
                {
                    this._animations.Remove(x);
                }
            }

            // With no new animation the replace acts as a plain removal.
            if (newAnimation == null)
            {
                return;
            }

            var newAnimationId = newAnimation.GetId();

            // 原动画在集合中的索引位置：index
            // 发生替换之后，要在相同的位置添加原来的动画和新的动画。
            if (index >= 0)
            {
                // The new id takes the old id's slot in _orders, and the animation goes to the
                // same index, or to the end if the list is shorter. Example: orders [a,b,c] with b
                // replaced by d become [a,d,c].
                this._orders.Insert(index, newAnimationId);

                if (index < this._animations.Count)
                {
                    this._animations.Insert(index, newAnimation);
                }
                else
                {
                    this._animations.Add(newAnimation);
                }
            }
            else
            {
                // 这里说明，原来幻灯中并没有动画
                // 将排列中的动画信息保存
                if (this._animations.All(x => x.GetId() != newAnimationId))
                {
                    // Added only if no listed animation has that id, so the id appears once.
                    this._orders.Add(newAnimationId);
                    this._animations.Add(newAnimation);
                }
            }
        }

        #endregion

        #region Static Methods

        #endregion

        #region INotifyPropertyChanged Interface

        /// <summary>
        /// 当属性值更改时发生。
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 引发 <see cref="PropertyChanged"/> 事件。
        /// </summary>
        /// <param name="propertyName">属性名。</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
