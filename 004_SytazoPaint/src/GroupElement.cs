/*
 * GroupElement combines two or more elements into one element on a slide. Group takes the children
 * out of the slide and puts them in a private Canvas, with locations rebased onto the union of
 * their transformed bounds. Ungroup maps each child back to slide coordinates through the group's
 * offset and rotation, then gives it a new level. When the group itself is resized, each child is
 * rescaled in proportion from a recorded baseline; when a child changes on its own, the baseline
 * and the group's size are refreshed. Three flags keep these two handlers from triggering each
 * other, and a scoped flag switches save and restore between self-only and per-child modes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;
using Sytazo.Windows.Controls;
using Sytazo.Mathematics;
using Sytazo.Storage;
using Sytazo.Windows.TextEditor;
using Sytazo.Paint.Texts;

#pragma warning disable 659

namespace Sytazo.Paint
{
    /// <summary>
    /// 表示一组公共容器元素。关于 <see cref="GroupElement"/> 如何处理内部元素位置的问题， 想象当前的边界框是用户设置的。 首先来说将会收到影响的属性：
    /// <see cref="Element.Location"/>、<see cref="Element.Width"/> 和 <see cref="Element.Height"/>。每个元素除了这几个属性外，还有一个隐藏属性。 就是相对于要组合的元素之间的边界框所得到
    /// 的相对边界。在组合元素时，每个所选择的元素的这几个属性都会被恢复成相对于刚才说的所得到的边界框的属性。 如果用户侧设了此组合，那么内部的元素也将根据<b>此组合之前内部元素的边界框</b>和<b>当前的边
    /// 界框</b>所得到的相对关系计算。 如果内部元素的修改发生了变化，比如高宽发生了更改，会重新触发<see cref="Element.BoundsChanged"/> 事件， 而只有当内部元素并非是由组合元素设置的时候构造此组合才会
    /// 响应这样的变化。组合的层级永远是其内部最大的层级。 可以通过在内部的画板中选择元素来操纵组合的内部子元素。
    /// </summary>
    [SuppressMessage("ReSharper", "PossibleInvalidOperationException")]
    [SuppressMessage("ReSharper", "IdentifierTypo")]
    [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
    [DebuggerDisplay("{" + nameof(DebuggerDisplay) + ",nq}")]
    [DebuggerTypeProxy(typeof(GroupElementDebuggerTypeProxy))]
    public sealed class GroupElement : Element, ISavable<GroupSaveInfo>, IPermittedTransform, ISelectionTapping, ISelectionSensitive, ITransformSensitive, IMask
    {
        /// <summary>
        /// 表示一个新的组的事件。
        /// </summary>
        public static readonly RoutedEvent GroupedEvent = EventManager.RegisterRoutedEvent(
            "ElementGrouped",
            RoutingStrategy.Bubble,
            typeof(ElementGroupChangedRoutedEventHandler), typeof(GroupElement));

        /// <summary>
        /// 表示取消组的事件。
        /// </summary>
        public static readonly RoutedEvent UngroupedEvent = EventManager.RegisterRoutedEvent(
            "ElementUngrouped",
            RoutingStrategy.Bubble,
            typeof(ElementGroupChangedRoutedEventHandler), typeof(GroupElement));

        /// <summary>
        /// Children kept sorted by ascending Level when built from the constructor or
        /// SetGroupSaveInfo, so the last entry holds the highest level.
        /// </summary>
        private readonly List<Element> _elements;
        /// <summary>
        /// The panel set as this element's Child; grouped children live here in group-local
        /// coordinates, with the group's top-left at 0,0.
        /// </summary>
        private readonly GroupedElementContainer _container;
        /// <summary>
        /// Set by Group and by a restore in fetching mode, cleared by Ungroup; SetSaveInfo reads it
        /// to choose between reapplying child infos and rebuilding the children.
        /// </summary>
        private bool _areElementsGrouped;
        /// <summary>
        /// Reference rectangle for proportional rescaling of children; default(Rect) means not yet
        /// set, and OnBoundsChanged then takes the old bounds of the first resize.
        /// </summary>
        private Rect _originBoundsSinceGrouped;
        /// <summary>
        /// True only inside a SaveInfoFetcher scope; it makes GetSaveInfo return an empty info and
        /// SetSaveInfo take its regrouping branch.
        /// </summary>
        private bool _isFetchingSelfSaveInfo;
        private readonly Lazy<SelfSaveInfoFetcherPrivate> _saveInfoFetcher;
        private Slide _slide;
        /// <summary>
        /// _isTransforming spans an interactive transform, while the other two guard the bounds
        /// writes done by SetSelfBounds and by OnBoundsChanged.
        /// </summary>
        private bool _isTransforming, _isSettingSelfBounds, _isSettingChildrenBounds;
        /// <summary>
        /// The child covered by the inner selection adorner, or null when no cover is shown.
        /// </summary>
        private Element _innerSelection;
        private static readonly PermittedTransforms AllOne = (PermittedTransforms)~0;

        /// <summary>
        /// Each read calls Start, which sets _isFetchingSelfSaveInfo, and returns an object whose
        /// Dispose clears it, so it is only read as the resource of a using block.
        /// </summary>
        private IDisposable SaveInfoFetcher => _saveInfoFetcher.Value.Start();

        #region ctor & dtor

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupElement"/> class.
        /// </summary>
        public GroupElement()
        {
            _elements = new List<Element>();
            _container = new GroupedElementContainer();
            Child = _container;
            // The group listens to its own bounds so a resize can be passed on to the children.
            BoundsChanged += OnBoundsChanged;
            // Lazy makes the fetcher once, on first use, and then reuses it for every scope.
            _saveInfoFetcher = new Lazy<SelfSaveInfoFetcherPrivate>(() => new SelfSaveInfoFetcherPrivate(() =>
            {
                _isFetchingSelfSaveInfo = true;
            }, () =>
            {
                _isFetchingSelfSaveInfo = false;
            }));
            // Load and unload track the hosting slide so its SelectionChanged handler can be
            // attached and detached.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="GroupElement"/> class.
        /// </summary>
        /// <param name="elements">The elements.</param>
        internal GroupElement([NotNull] IEnumerable<Element> elements)
            : this()
        {
            if (elements == null)
            {
                throw new ArgumentNullException(nameof(elements));
            }
            // Sorting by level keeps stacking order; input levels 3, 1, 2 are stored as 1, 2, 3.
            _elements.AddRange(elements.OrderBy(x => x.Level));
            // Fewer than two elements is rejected, and the list is emptied first so the discarded
            // instance holds no children.
            if (_elements.Count < 2)
            {
                _elements.Clear();
                throw new ArgumentException("必须至少有两个元素才能组合。", nameof(elements));
            }
        }
        #endregion

        /// <summary>
        /// 获取由此组合包含的子元素。
        /// </summary>
        public ICollection<Element> Elements => _elements;

        /// <summary>
        /// Each child's bounds and rotation in group-local coordinates, used by OnBoundsChanged as
        /// the scaling source. It is written by GroupInner, Inner_BoundsChanged and SetSaveInfo,
        /// and cleared by UngroupInner; every child needs an entry before the group is resized, or
        /// the indexer throws.
        /// </summary>
        private readonly Dictionary<Element, Tuple<Rect, double>> _originTransformDictionary = new Dictionary<Element, Tuple<Rect, double>>();

        /// <summary>
        /// Starts from the permissions combined over all children. If any child is rotated by more
        /// than 1e-5, CenterScale is removed and FixedRatioFlag is added. RenderTransform is always
        /// added.
        /// </summary>
        public PermittedTransforms PermittedTransform
        {
            get
            {
                var permission = PermittedTransformExtensions.GetPermittedTransform(_elements);
                if (_elements.Any(x => !Nearly.Equals(x.Rotation, 0, 1e-5)))
                {
                    permission = (permission & ~PermittedTransforms.CenterScale) | PermittedTransforms.FixedRatioFlag;
                }
                permission |= PermittedTransforms.RenderTransform;
                return permission;
            }
        }

        /// <summary>
        /// Raises _isSettingSelfBounds around the write so OnBoundsChanged ignores the change; the
        /// finally block resets it even if the setter throws.
        /// </summary>
        private void SetSelfBounds(Rect bounds)
        {
            _isSettingSelfBounds = true;
            try
            {
                Bounds = bounds;
            }
            finally
            {
                _isSettingSelfBounds = false;
            }
        }

        /// <summary>
        /// Only resizes that originate on this element itself, outside SetSelfBounds, are handled;
        /// events from children are skipped by the OriginalSource check.
        /// </summary>
        private void OnBoundsChanged(object sender, ValueChangedRoutedEventArgs<Rect> e)
        {
            // ReSharper disable once RedundantCast
            if (_isSettingSelfBounds || !Equals(e.OriginalSource, this))
            {
                return;
            }
            var oldValue = e.OldValue;
            var newValue = e.NewValue;
            // An empty old or new size, or a size that is nearly unchanged, returns early. A pure
            // move needs no work because children are stored relative to the group.
            if (oldValue.Size == default(Size) || newValue.Size == default(Size) || Nearly.Equals(oldValue.Size, newValue.Size, 1e-5))
            {
                return;
            }
            if (_originBoundsSinceGrouped == default(Rect))
            {
                _originBoundsSinceGrouped = oldValue;
            }
            oldValue = _originBoundsSinceGrouped;
            // Both rectangles are moved to the origin so only the size ratio matters. For example,
            // origin size 200x100, child at (50,20) size 40x30, new size 400x300: relative
            // (0.25,0.2,0.2,0.3), so the child becomes (100,60) size 80x90.
            oldValue.Offset(new Vector(-oldValue.X, -oldValue.Y));
            newValue.Offset(new Vector(-newValue.X, -newValue.Y));
            // Stops Inner_BoundsChanged from treating these child updates as edits made by the
            // user.
            _isSettingChildrenBounds = true;
            try
            {
                foreach (var element in _elements)
                {
                    var dictElementBounds = _originTransformDictionary[element].Item1;
                    var relativeBounds = new Rect((dictElementBounds.X - oldValue.X) / oldValue.Width,
                        (dictElementBounds.Y - oldValue.Y) / oldValue.Height,
                        dictElementBounds.Width / oldValue.Width,
                        dictElementBounds.Height / oldValue.Height);
                    element.Bounds = new Rect(
                        newValue.X + newValue.Width * relativeBounds.X,
                        newValue.Y + newValue.Height * relativeBounds.Y,
                        newValue.Width * relativeBounds.Width,
                        newValue.Height * relativeBounds.Height);
                }
            }
            finally
            {
                _isSettingChildrenBounds = false;
            }
        }

        /// <summary>
        /// Handles a child whose Bounds changed outside a group rescale or transform. The current
        /// bounds of every child become the new baseline, and the group takes the size of the
        /// children's transformed bounds while keeping its top-left. SetSelfBounds makes sure this
        /// resize is not passed back to the children.
        /// </summary>
        private void Inner_BoundsChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!_isSettingChildrenBounds && !_isTransforming && e.PropertyName == nameof(Bounds))
            {
                foreach (var element in _elements)
                {
                    _originTransformDictionary[element] = new Tuple<Rect, double>(element.Bounds, element.Rotation);
                }
                _originBoundsSinceGrouped = new Rect(Bounds.TopLeft, ElementBoundsExtensions.TransformedBounds(_elements).Size);
                SetSelfBounds(_originBoundsSinceGrouped);
            }
        }

        /// <summary>
        /// 将这个组合完全应用到应用的上下文环境中。注意， 一旦执行此方法， 这个组合就会变得不可撤消， 不过可以通过调用 <see cref="Ungroup"/> 方法来取消这个组合。
        /// </summary>
        /// <seealso cref="Ungroup"/>
        public void Group()
        {
            // FitGroupBounds must run before GroupInner so that the baseline recorded by
            // GroupInner already holds group-local bounds.
            FitGroupBounds();
            GroupInner();
            _areElementsGrouped = true;
        }

        private void FitGroupBounds()
        {
            // Rebases every child onto the union of the children's transformed bounds. With the
            // union at (100,50), a child at (130,70) moves to (30,20); sizes are kept, and the
            // group takes the union rectangle.
            var rect = _elements.TransformedBounds();
            var delta = new Vector(-rect.X, -rect.Y);
            foreach (var element in _elements)
            {
                var bounds = element.Bounds;
                bounds.Offset(delta);
                element.Location = bounds.Location;
            }
            SetSelfBounds(rect);
            _originBoundsSinceGrouped = rect;
        }

        private void GroupInner()
        {
            // 将每个元素移和它们相关的层。
            var handle = Slide.GetSlide(_elements.First());
            // The group takes the highest child level, because the list is sorted ascending.
            Level = _elements.Last().Level;
            // The attached level is cleared before the children move, so they keep no
            // slide-assigned level while inside the group.
            _elements.ForEach(x => // NOTE：我们需要将每个元素的 Level 从画板分离， 以免此组合需要子元素应用一些 Level 值时产生冲突。
            {
                x.ClearValue(Slide.LevelProperty);
            });
            foreach (var element in _elements)
            {
                // Each child is taken off the slide before it is added to the container.
                if (handle != null && handle.Contains(element))
                {
                    handle.Remove(element);
                }
                // The Contains check keeps a repeated grouping or restore from adding a child
                // twice.
                if (!_container.Children.Contains(element))
                {
                    _container.Children.Add(element);
                }
                _originTransformDictionary[element] = new Tuple<Rect, double>(element.Bounds, element.Rotation);
                // Removing the handler before adding it keeps exactly one subscription per child.
                element.PropertyChanged -= Inner_BoundsChanged; // 防止进行多次相同的组合。 导致属性变化通知挂接多次。
                element.PropertyChanged += Inner_BoundsChanged;
            }
            // The Grouped routed event is raised on the slide with this group and its children.
            handle?.RaiseEvent(new ElementGroupChangedRoutedEventArgs(GroupedEvent, this, _elements));
        }

        /// <summary>
        /// 将此组合应用到元素的上下文环境中。 此方法将取消此组合， 如果想知道当前的组合是否已经应用， 请查阅 <see cref="ElementExtensions.IsElementGroupedProperty"/> 附加属性。
        /// </summary>
        /// <returns>此组合包含的元素的枚举。在这里你也许需要重新对这些元素进行应用，比如说将它，们重新应用到画板中。</returns>
        /// <seealso cref="Group"/>
        public IList<Element> Ungroup()
        {
            // Manual mode restores slide coordinates and puts the children back on the slide. The
            // returned list is the group's own _elements.
            UngroupInner(Slide.GetSlide(this), true);
            _areElementsGrouped = false;
            return _elements;
        }

        /// <summary>
        /// Bounds, center and rotation are read before any child is moved. In manual mode each
        /// local rectangle is offset by the group's top-left, then rotated together with the
        /// child's rotation about the group center by the group's rotation. For example, with the
        /// group at (100,50) and no rotation, local (30,20) becomes (130,70). Otherwise the
        /// children are only removed from the container and keep local coordinates.
        /// </summary>
        internal void UngroupInner([CanBeNull]Slide slide, bool manual)
        {
            slide?.Remove(this);
            var tempBounds = Bounds;
            var tempCenter = Geometry2D.Center(tempBounds);
            var tempRotation = Rotation;
            if (slide != null)
            {
                // Levels are reassigned while the other slide elements can still be compared,
                // before the children return to the slide.
                ExtractElementsToCorrectLayers(slide);
            }
            foreach (var element in _elements)
            {
                element.PropertyChanged -= Inner_BoundsChanged;
                if (manual)
                {
                    var elementBounds = element.Bounds;
                    var bounds = new Rect(elementBounds.X + tempBounds.Left, elementBounds.Y + tempBounds.Top, elementBounds.Width, elementBounds.Height);
                    var rotation = element.Rotation;
                    Transformer.Transform(ref bounds, ref rotation, new ManipulationDelta(new Vector(), tempRotation, new Vector(1, 1), new Vector(0, 0)), tempCenter);
                    element.Bounds = bounds;
                    element.Rotation = rotation;
                    _container.Children.Remove(element);
                    slide?.Add(element);
                }
                else
                {
                    _container.Children.Remove(element);
                }
            }
            if (slide != null)
            {
                slide.RaiseEvent(new ElementGroupChangedRoutedEventArgs(UngroupedEvent, this, _elements));
            }
            // The baseline is dropped; grouping again rebuilds it.
            _originTransformDictionary.Clear();
        }

        /// <summary>
        /// Gives the children new levels relative to the other elements on the slide, keeping their
        /// order.
        /// </summary>
        private void ExtractElementsToCorrectLayers(Slide slide)
        {
            // The group itself is excluded, so only other elements set the level range.
            var elementArray = ElementLevel.GetSortedElements(slide.Elements.Except(new []{this})).ToArray();
            if (!elementArray.Any())
            {
                // With no other elements, levels count up from 10001: three children get 10001,
                // 10002 and 10003.
                var i = 0;
                foreach (var element in _elements)
                {
                    element.Level = 10000 + i + 1;
                    i++;
                }
                return;
            }
            var maxLevel = elementArray.Max(x => x.Level);
            var minLevel = elementArray.Min(x => x.Level);
            // When the group lies below every other element, children are placed beneath minLevel
            // from the top down. For example, minLevel 4 with two children gives a spacing of 1,
            // so the highest child gets 3 and the next gets 2.
            if (Level < minLevel)
            {
                var i = 0;
                var lastLevel = minLevel > 0 && _elements.Count >= minLevel ? _elements.Count / minLevel : 1;
                foreach (var element in _elements.OfType<Element>().Reverse())
                {
                    element.Level = minLevel - lastLevel * (i + 1);
                    i++;
                }
            }
            else if (Level > maxLevel)
            {
                // When the group lies above every other element, children follow maxLevel;
                // maxLevel 7 with three children gives 8, 9 and 10.
                var i = 0;
                foreach (var element in _elements)
                {
                    element.Level = maxLevel + i + 1;
                    i++;
                }
            }
            else
            {
                // Otherwise the children are spread evenly between the nearest level at or below
                // the group level and the group level. Other levels 1 and 5 with group level 3
                // give lower 1 and upper 3; two children then get a step of 2/3, so 1.667 and
                // 2.333.
                var tempLevel = Level;
                double? lower = null, upper = null;
                double tempLower = 0;
                foreach (var element in elementArray)
                {
                    if (element.Level > tempLevel)
                    {
                        lower = tempLower;
                        upper = tempLevel;
                        break;
                    }
                    tempLower = element.Level;
                }
                // ReSharper disable once PossibleInvalidOperationException
                var step = (upper.Value - lower.Value) / (_elements.Count + 1);
                var i = 0;
                foreach (var element in _elements)
                {
                    // ReSharper disable once PossibleInvalidOperationException
                    element.Level = lower.Value + step * (i + 1);
                    i++;
                }
            }
        }

        #region Save & Restore

        /// <summary>
        /// Records the load. A second load without an unload is reported through a deferred
        /// exception. The slide is then stored, and its selection changes close the inner cover.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            TrackLoadInfo(true);
            if (_slide != null)
            {
                InvokeLoadInfoException();
            }
            var slide = Slide.GetSlide(this);
            _slide = slide;
            slide.SelectionChanged += Slide_SelectionChanged;
        }

        /// <summary>
        /// Mirrors OnLoaded: it detaches from the stored slide, or reports an unload that has no
        /// matching load.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            TrackLoadInfo(false);
            var slide = _slide;
            if (slide == null)
            {
                InvokeLoadInfoException();
                return;
            }
            slide.SelectionChanged -= Slide_SelectionChanged;
            _slide = null;
        }

        /// <summary>
        /// Keeps a bounded load/unload history; when 64 entries are held, the oldest 32 are dropped
        /// before the new one is added.
        /// </summary>
        private void TrackLoadInfo(bool info)
        {
            if (_loadInfo.Count >= _loadInfo.Capacity)
            {
                _loadInfo.RemoveRange(0, _loadInfo.Count - _loadInfo.Capacity / 2);
            }
            _loadInfo.Add(info);
        }

        private readonly List<bool> _loadInfo = new List<bool>(64);

        private void InvokeLoadInfoException()
        {
            // Throwing inside BeginInvoke raises the error later on the dispatcher rather than
            // inside the event handler. The message lists the Load/Unload history and the types
            // enumerated with the group.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                throw new InvalidOperationException($"Error found while tracking loading event of {nameof(GroupElement)}.{Environment.NewLine}" +
                    $"Track = {string.Join("-", _loadInfo.Select(x => x ? "Load" : "Unload"))}{Environment.NewLine}" +
                    $"Inner = {string.Join(", ", this.EnumerateWithGroup().Select(x => x.GetType().Name))}");
            }));
        }

        /// <summary>
        /// Any selection change on the slide closes the inner selection cover.
        /// </summary>
        private void Slide_SelectionChanged(object sender, RoutedCollectionChangedEventArgs<Element> e)
        {
            RemoveCover();
        }

        void ISelectionSensitive.Selected()
        {
        }

        void ISelectionSensitive.Unselected()
        {
            RemoveCover();
        }

        /// <summary>
        /// While this flag is set, Inner_BoundsChanged ignores child bounds changes, so a transform
        /// does not reset the baseline; TransformCompleted clears it.
        /// </summary>
        void ITransformSensitive.TransformStarted(TransformRoutedEventArgs args)
        {
            _isTransforming = true;
            RemoveCover();
        }

        /// <summary>
        /// 当发生了操作时被调用。
        /// </summary>
        /// <param name="args">包含了事件数据的 <see cref="TransformRoutedEventArgs"/>。</param>
        public void TransformDelta(TransformRoutedEventArgs args)
        {
        }

        void ITransformSensitive.TransformCompleted(TransformRoutedEventArgs args)
        {
            _isTransforming = false;
        }

        /// <summary>
        /// 取得此组合的信息。
        /// </summary>
        /// <returns>一个 <see cref="GroupSaveInfo"/> 实例。</returns>
        public GroupSaveInfo GetGroupSaveInfo()
        {
            // Inside the fetcher scope, GetSaveInfo returns a GroupSaveInfo with no child entries;
            // the cast expects that element info to be a GroupSaveInfo.
            using (SaveInfoFetcher)
            {
                return (GroupSaveInfo)this.GetElementSaveInfo();
            }
        }

        /// <summary>
        /// 将指定的信息恢复成此组合。
        /// </summary>
        /// <param name="info">一个 <see cref="GroupSaveInfo"/> 实例。</param>
        /// <param name="elements">要组合的元素的集合。集合中的元素顺序任意。</param>
        public void SetGroupSaveInfo(GroupSaveInfo info, [NotNull] IEnumerable<Element> elements)
        {
            // Replaces the children with the given ones sorted by level. It then restores inside
            // the fetcher scope so SetSaveInfo takes its regrouping branch, matching saved
            // children by Id.
            using (SaveInfoFetcher)
            {
                _elements.Clear();
                _elements.AddRange(elements.OrderBy(x => x.Level));
                this.SetElementSaveInfo(info);
            }
        }

        /// <summary>
        /// 取得此组合的信息。
        /// </summary>
        /// <returns>一个 <see cref="GroupSaveInfo"/> 实例。</returns>
        public GroupSaveInfo GetSaveInfo()
        {
            // In fetching mode no child infos are collected; otherwise each child's info is
            // stored, and null infos are left out.
            if (_isFetchingSelfSaveInfo)
            {
                return new GroupSaveInfo();
            }
            // NOTE: 原来画板会对单个存储对象进行存储，然后将单个存储对象加入列表，在画板恢复时会对所有进行恢复操作，此时对于单个组合要求而言其中的 Element 集合是空的， 要集合要起效只能先恢复完组合，
            // 然后再对组合进行恢复动作。那么由于此过程中组合的恢复内的子元素的存储对象是空的，自身无法进行恢复，那么此时的存储对象就是一种不稳定的状态，因此在此情况下会取消掉子元素的存储对象。
            // 其中虚拟框选选择也是一样的，虽然此对象是组合，同时又满足此处的判断条件，但是由于 Id 是空的，所以无法获取其内部元素，那么将会的到一个不正确的存储。
            return new GroupSaveInfo
            {
                // ReSharper disable once PossibleNullReferenceException
                Elements = _elements.Select(element => element.GetElementSaveInfo()).Where(info => info != null).ToList()
            };
        }

        /// <summary>
        /// 将指定的信息恢复成此组合。
        /// </summary>
        /// <param name="info">一个 <see cref="GroupSaveInfo"/> 实例。</param>
        /// <exception cref="InvalidOperationException">不能将空的 <see cref="GroupSaveInfo.Elements"/> 集合恢复成一个组合。</exception>
        /// <exception cref="InvalidOperationException">未在 <see cref="GroupSaveInfo.Elements"/> 中找到相应于元素的存储对象。</exception>
        public void SetSaveInfo(GroupSaveInfo info)
        {
            // A null info is ignored, while an info with no elements throws.
            if (info == null)
            {
                return;
            }
            if (info.Elements == null || !info.Elements.Any())
            {
                throw new InvalidOperationException("不能将空的 Elements 集合恢复成一个组合。");
            }
            if (_isFetchingSelfSaveInfo)
            {
                // The slide is looked up first from a child, then from the group. The children are
                // moved into the container and the group takes their place on the slide.
                var slide = Slide.GetSlide(_elements.First()) ?? Slide.GetSlide(this);
                foreach (var element in _elements)
                {
                    if (slide != null && slide.Contains(element))
                    {
                        slide.Remove(element);
                    }
                    if (!_container.Children.Contains(element))
                    {
                        _container.Children.Add(element);
                    }
                }
                slide?.Add(this);
                _container.Children.OfType<Element>().ForEach(element =>
                {
                    // Single requires exactly one saved entry per child Id and throws on none or
                    // on duplicates. The restored bounds become the new baseline.
                    var elementSaveInfo = info.Elements.Single(x => x.Id == element.Id);
                    element.SetElementSaveInfo(elementSaveInfo);
                    _originTransformDictionary[element] = new Tuple<Rect, double>(element.Bounds, element.Rotation);
                    // The same group bounds are written on every pass, so the baseline is the
                    // group's restored rectangle.
                    _originBoundsSinceGrouped = Bounds;
                });
                _areElementsGrouped = true;
                slide?.RaiseEvent(new ElementGroupChangedRoutedEventArgs(GroupedEvent, this, _elements));
            }
            else
            {
                // Already grouped: child infos are only reapplied by Id, and containment is left
                // as it is.
                if (_areElementsGrouped)
                {
                    _container.Children.OfType<Element>().ForEach(element =>
                    {
                        var elementSaveInfo = info.Elements.Single(x => x.Id == element.Id);
                        element.SetElementSaveInfo(elementSaveInfo);
                    });
                }
                else
                {
                    // Not grouped: the children are rebuilt from the saved infos, dropping those
                    // that give no element, and then grouped. If the group had children before,
                    // its previous Level is restored, because GroupInner sets Level to the highest
                    // child level.
                    var elementsAvailable = _elements.Any();
                    var tempLevel = Level;
                    _elements.Clear();
                    _elements.AddRange(info.Elements.Select(i => i.ToElement()).Where(e => e != null));
                    GroupInner();
                    if (elementsAvailable)
                    {
                        Level = tempLevel;
                    }
                }
            }
        }

        #endregion

        void ISelectionTapping.Tapped(ModeInputEventArgs e)
        {
            // Hit-tests the slide at the tap position. A miss or a nested group is ignored;
            // otherwise the tap is forwarded to the hit child.
            var element = ElementHitTester.HitElement(Slide.GetSlide(this), e.Position, 0.0, ElementHitTestLevel.Normal, true);
            if (element == null || element is GroupElement)
            {
                return;
            }
            (element as ISelectionTapping)?.Tapped(e);
            // Inner selection needs both the setting and this group being selected.
            if (this.Settings().IsGroupInnerSelectionEnabled && this.GetIsSelected())
            {
                // 首先是选择框：
                UpdateCover(element);
                // A child with a focused text editor keeps its cover, but it is not inner-selected
                // again.
                var flag = false;
                if (element is IActiveTextEditors acquire)
                {
                    var list = acquire.GetActiveTextEditors();
                    if (list != null)
                    {
                        flag = list.Any(editor => editor.TextArea.IsFocused);
                    }
                }
                // ReSharper disable once AssignNullToNotNullAttribute
                if (!flag)
                {
                    ElementExtensions.InnerSelect<Element>(this, this, new[] { element });
                }
            }
        }

        /// <summary>
        /// 获取当前在内部选中的元素，或者是 null。
        /// </summary>
        public Element InnerSelection
        {
            get { return _innerSelection; }
        }

        /// <summary>
        /// Null closes the cover; any other element is covered.
        /// </summary>
        internal void InnerSelect([CanBeNull] Element innerElement)
        {
            if (innerElement == null)
            {
                RemoveCover();
                return;
            }
            UpdateCover(innerElement);
        }

        /// <summary>
        /// Switching to another child removes the old cover first. An existing ContentAdorner
        /// holding an IInnerSelectionBox is reused; otherwise one is created, rotated by the
        /// child's rotation around its center.
        /// </summary>
        private void UpdateCover(Element innerElement)
        {
            if (!ReferenceEquals(_innerSelection, innerElement))
            {
                RemoveCover();
            }
            _innerSelection = innerElement;
            var adornerLayer = AdornerLayer.GetAdornerLayer(innerElement);
            var adorner = adornerLayer.GetAdorners(innerElement)?
                .OfType<ContentAdorner>()
                .FirstOrDefault(x => x.Content is IInnerSelectionBox);
            if (adorner == null)
            {
                // ReSharper disable once ObjectCreationAsStatement
                adornerLayer.Add(adorner = new ContentAdorner(innerElement, new InnerSelectionBox
                {
                    RenderTransformOrigin = new Point(.5, .5),
                    RenderTransform = new RotateTransform(innerElement.Rotation),
                }));
            }
            ((IInnerSelectionBox)adorner.Content).SelectedElements = new[] { innerElement };
        }

        /// <summary>
        /// Ends text editing on a text child and clears _innerSelection. The adorner's selection is
        /// then emptied before the adorner is removed.
        /// </summary>
        private void RemoveCover()
        {
            if (_innerSelection != null)
            {
                (_innerSelection as Texts.TextElement)?.QuitEdit();
                var adornerLayer = AdornerLayer.GetAdornerLayer(_innerSelection);
                var adorner = adornerLayer.GetAdorners(_innerSelection)?
                    .OfType<ContentAdorner>()
                    .FirstOrDefault(x => x.Content is IInnerSelectionBox);
                _innerSelection = null;
                if (adorner != null)
                {
                    ((IInnerSelectionBox)adorner.Content).SelectedElements = new Element[0];
                    adornerLayer.Remove(adorner);
                }
            }
        }

        // ReSharper disable once UnusedAutoPropertyAccessor.Local
        [UsedImplicitly]
        [DebuggerBrowsable(DebuggerBrowsableState.Collapsed)]
        String DebuggerDisplay => $"[{Level}][Group: {ShortId}][{Bounds} {Math.Round(Rotation)}°] Count = {_elements.Count}";

        /// <summary>
        /// Start runs the start action and returns itself; Dispose runs the end action. The flag is
        /// a single bool, so the first Dispose clears it however many scopes were started.
        /// </summary>
        private class SelfSaveInfoFetcherPrivate : IDisposable
        {
            private readonly Action _start, _end;

            public SelfSaveInfoFetcherPrivate(Action start, Action end)
            {
                _start = start;
                _end = end;
            }

            internal IDisposable Start()
            {
                _start?.Invoke();
                return this;
            }

            public void Dispose() => _end?.Invoke();
        }

        /// <summary>
        /// Canvas measures to zero size; this panel instead reports the size of the children's
        /// transformed bounds, so the group gets a desired size from its children.
        /// </summary>
        private class GroupedElementContainer : Canvas
        {
            protected override Size MeasureOverride(Size constraint)
            {
                base.MeasureOverride(constraint);
                return InternalChildren.OfType<Element>().TransformedBounds().Size;
            }
        }

        /// <summary>
        /// Shows the group's child list in the debugger next to the base element view.
        /// </summary>
        private sealed class GroupElementDebuggerTypeProxy : ElementDebuggerTypeProxy
        {
            private readonly GroupElement _parent;
            [UsedImplicitly]
            GroupElementDebuggerTypeProxy(GroupElement parent)
                : base(parent)
            {
                _parent = parent;
            }

            [UsedImplicitly]
            public IList<Element> InnerElements => _parent._elements;
        } 
    }
}
