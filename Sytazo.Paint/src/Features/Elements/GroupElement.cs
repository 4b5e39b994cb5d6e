using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.ComponentModel;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;
using Sytazo.Paint.Features.Settings;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Controls.Texts;
using Sytazo.Paint.Framework.Elements;
using Sytazo.Paint.Framework.GeometryMath;
using Sytazo.Paint.Framework.Level;
using Sytazo.Paint.Framework.SelectionBoxs;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Storage;
using Sytazo.Windows;
using Sytazo.Windows.Controls;
using Sytazo.Windows.Input;
using Sytazo.Windows.Mathematics;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Features.Elements
{
    /// <summary>
    ///     一个组合元素
    /// </summary>
    public class GroupElement : GroupElementBase, ISavable<GroupSaveInfo>, ISavable, IPermittedTransform,
        ISelectionTapping, ISelectionSensitive, ITransformSensitive, IMask, IGroupInnerSelection,
        ISelectionPadding, ILevelContainer, IElementContainer, IEnumerable
    {
        /// <summary>
        /// Static, so a single nesting counter is shared by every GroupElement instance: while any
        /// group holds an update scope open, OnBoundsChanged in every group ignores bounds events.
        /// </summary>
        private static readonly InnerElementOperator _innerElementOperator = new InnerElementOperator();
        /// <summary>
        /// Created once in the constructor and passed to both AddHandler and RemoveHandler in the
        /// Loaded and Unloaded handlers.
        /// </summary>
        private readonly ValueChangedRoutedEventHandler<Rect> _boundsChangedHandler;
        /// <summary>
        /// Children currently marked as group-inner-selected, in the order they were selected; kept
        /// in step by InnerElementSelect and InnerElementUnselect and exposed read-only through
        /// InnerSelections.
        /// </summary>
        private readonly List<Element> _innerSelectedElements = new List<Element>();
        /// <summary>
        /// Side data keyed by child element: the ISelectionBox generated for it and the
        /// TransformGroup that places that box over the group. Both entries are added on select and
        /// removed together on unselect.
        /// </summary>
        private readonly ParamsSet _innerSelectedElementsInfo = new ParamsSet();
        /// <summary>
        /// Level ordering of the children inside this group; each child added to the canvas is
        /// registered here, and the comparer that sorts original elements reads its order.
        /// </summary>
        private readonly ILevelStorage _internalLevelStorage;
        /// <summary>
        /// The canvas that visually hosts every grouped child; a child's Location is relative to
        /// this canvas, and therefore to the group's Location.
        /// </summary>
        private readonly Canvas _internalPart;
        /// <summary>
        /// Running scaled bounds per child across the steps of a single resize, so each step scales
        /// from the previous unclamped value rather than from bounds already clamped by
        /// GetValidElementBounds. Example: a child 20 wide in a group 100 wide, resized to 50,
        /// becomes 10; if clamped to 15, resizing back to 100 gives 20 again, not 30. Cleared when
        /// a transform starts from outside and after each sync.
        /// </summary>
        private readonly Dictionary<Element, Rect> _recordedElementBounds = new Dictionary<Element, Rect>();

        /// <summary>内部传入的组合元素</summary>
        private List<Element> _snapshotOriginalElements;

        // 这里之所以使用snapshot是为了存储内部的原始元素，确保保存/恢复/组合/解组的时候真正进入内部的组合不会同时存在于两个组合内部。

        /// <summary>内部实际存在的组合元素</summary>
        private List<Element> _actualInternalElements;

        /// <summary>
        /// Set only while SetSaveInfo runs Group. It makes Group skip level placement, the grouping
        /// event, recomputing its own bounds and the slide-to-group coordinate shift, because
        /// restored children already carry positions relative to the group.
        /// </summary>
        private bool _isInitializing;

        /// <summary>
        /// True between TransformStarted and TransformCompleted when inner selection is enabled;
        /// OnBoundsChanged ignores events during that time and TransformCompleted does a single
        /// AdjustActualBounds afterwards.
        /// </summary>
        private bool _isInnerTransformed;

        /// <summary>
        /// Set when a child's bounds change and cleared at the end of the deferred update, so every
        /// further bounds event, including those raised by AdjustActualBounds moving children, is
        /// dropped until that update finishes.
        /// </summary>
        private bool _isSyncing;

        /// <summary>
        /// Cache behind CurrentSlide; filled lazily and overwritten by Initialize and by each
        /// Loaded.
        /// </summary>
        private Slide _slide;

        private Thickness _padding;

        private ISelectionBoxGenerator2 _selectionBoxGenerator;

        private bool _isSelfSelected;

        /// <summary>
        /// Raw value read from GroupSettings on Loaded; the CanInnerSelect getter additionally
        /// reports false whenever the group is locked.
        /// </summary>
        private bool _canInnerSelect;

        /// <summary>
        /// Created on first read of InnerSelections; it wraps the live list, so callers see later
        /// selection changes through the same instance.
        /// </summary>
        private IReadOnlyCollection<Element> _innerSelectedElementsWrapper;

        public GroupElement()
        {
            // The canvas is added to the group's own Children, so every grouped element is
            // rendered through it.
            _internalPart = new Canvas();
            _actualInternalElements = new List<Element>();
            Children.Add(_internalPart);
            // Default gap of 6 on every side between the group frame and inner selection boxes;
            // GetSelectionPadding returns it.
            Padding = new Thickness(6);
            // Settings, slide and bounds-change handlers are wired on Loaded and unwired on
            // Unloaded, so an unloaded group does not react to bounds events.
            Loaded += GroupElement_Loaded;
            Unloaded += GroupElement_Unloaded;
            _boundsChangedHandler = OnBoundsChanged;
            // Level storage for the group's own children, separate from the slide's level storage.
            _internalLevelStorage = new LevelStorage(this);
        }

        /// <summary>
        /// A rotation change re-places the inner selection boxes after the current dispatcher work,
        /// because FillTransformGroup reads the group's Rotation.
        /// </summary>
        private void GroupElement_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ((e.PropertyName == nameof(Rotation)))
                Dispatcher.InvokeAsync(() => { ReselectInnerElements(); });
        }

        /// <summary>
        /// Reverses both hooks added on Loaded.
        /// </summary>
        private void GroupElement_Unloaded(object sender, RoutedEventArgs e)
        {
            RemoveHandler(BoundsChanged2Event, _boundsChangedHandler);
            PropertyChanged -= GroupElement_PropertyChanged;
        }
        /// <summary>
        /// Receives BoundsChanged2 events raised by the group itself and those coming from its
        /// children. It returns early while a sync is pending, while an inner transform runs, or
        /// while any update scope is open on the shared operator.
        /// </summary>
        private void OnBoundsChanged(object sender, ValueChangedRoutedEventArgs<Rect> e)
        {
            // 避免递归调用。
            if (_isSyncing || _isInnerTransformed || !_innerElementOperator.CanUpdate)
                return;

            // 如果变化的元素是内部某元素，则调整表示其他元素外框的bounds
            if (Equals(e.Source) == false)
            {
                // Set before scheduling, so the many bounds events of a single edit collapse into
                // one deferred update.
                _isSyncing = true;
                // Recomputes the group frame from the children and shifts the children so the
                // top-left outline sits at the canvas origin; the inner selection boxes then
                // follow, recorded resize bounds are dropped, and syncing ends.
                void UpdateGroupElementBounds()
                {
                    AdjustActualBounds();
                    ReselectInnerElements();
                    _recordedElementBounds.Clear();
                    _isSyncing = false;
                }

                // Deferred through the dispatcher, so the update runs after the current change has
                // finished instead of in the middle of the event.
                Dispatcher.InvokeAsync(UpdateGroupElementBounds);
            }
            // 如果变化的元素是组合自身，则更新内部元素的选择框
            else
            {
                // When the group itself moved or resized, the children keep their canvas
                // positions; only the inner selection boxes need re-placing.
                Dispatcher.InvokeAsync(() => { ReselectInnerElements(); });
            }
        }

        private void ReselectInnerElements()
        {
            // Works on a copy of the selection list. Each entry must already have a box registered
            // by InnerElementSelect, because UpdateInnerSelectionBox reads that box without a null
            // check.
            _innerSelectedElements.ToList()
                .ForEach(element =>
                {
                    UpdateInnerSelectionBox(element);
                });
        }

        /// <summary>
        ///     创建一个指定元素的组合元素
        /// </summary>
        /// <param name="elements"></param>
        public GroupElement([NotNull] IEnumerable<Element> elements) : this() => Initialize(elements);

        /// <summary>
        /// Fixes the slide from the first element, then reorders the elements by their slide level
        /// before they become the snapshot, so the snapshot order follows z-order.
        /// </summary>
        private void Initialize(IEnumerable<Element> elements)
        {
            var en = elements.ToList();
            // An empty or single-element input is rejected; a group always starts with at least
            // two original elements.
            if (en.Count < 2) throw new ArgumentException("组合功能至少需要包含两个元素");
            CurrentSlide = Slide.GetSlide(en.First());
            en = LevelManager.GetLevelSortedElements(CurrentSlide, en);
            // Stores the list as the snapshot and fills the actual list with its flattened leaf
            // elements.
            SetOriginalElements(en);
        }


        /// <summary>
        /// Looks up the slide from the group's own visual ancestry first and, when the group is not
        /// on a slide, from its first actual child. A null result is not cached, so the lookup
        /// repeats until a slide is found.
        /// </summary>
        private Slide CurrentSlide
        {
            get
            {
                if (_slide == null)
                {
                    _slide = Slide.GetSlide(this);
                    if (_slide == null && _actualInternalElements.Any())
                        _slide = Slide.GetSlide(_actualInternalElements.First());
                }

                return _slide;
            }
            set => _slide = value;
        }

        /// <summary>
        ///     恢复自身Bounds，不调整任何实际元素大小和位置
        /// </summary>
        /// <param name="value"></param>
        private void SetBaseBounds(Rect value)
        {
            // Writes base.Bounds directly, skipping the Bounds override, so the children are not
            // rescaled.
            base.Bounds = value;
        }

        /// <summary>
        /// 内部的选择框与组合框直接的Padding
        /// </summary>
        public Thickness Padding
        {
            // Read only through GetSelectionPadding.
            get => _padding;
            set => _padding = value;
        }

        /// <summary>
        ///     组合内部元素的选择框生成器
        /// </summary>
        private ISelectionBoxGenerator2 SelectionBoxGenerator
        {
            // Null whenever inner selection was disabled at Loaded.
            get => _selectionBoxGenerator;
            set => _selectionBoxGenerator = value;
        }

        private bool IsSelfSelected
        {
            get => _isSelfSelected;
            set => _isSelfSelected = value;
        }
        /// <summary>
        /// The snapshot keeps nested groups as single entries; the actual list is cleared and
        /// refilled with their leaf elements. Example: [A, G[B, C]] gives the actual list [A, B,
        /// C].
        /// </summary>
        private void SetOriginalElements(List<Element> elements)
        {
            _snapshotOriginalElements = elements;
            _actualInternalElements.Clear();
            GetAtomicElements(elements, _actualInternalElements);
        }

        /// <summary>
        /// Exposes the live flattened list, not a copy.
        /// </summary>
        public override ICollection<Element> Elements => _actualInternalElements;

        /// <summary>
        /// Starts from the combined permissions of all leaf children.
        /// </summary>
        public PermittedTransforms PermittedTransform
        {
            get
            {
                var permittedTransforms = _actualInternalElements.GetPermittedTransform();

                // If any child has a non-zero rotation, center scaling is removed and skewing is
                // added.
                if (_actualInternalElements.Any(x => !Nearly.Equals(x.Rotation, 0d)))
                    permittedTransforms = (permittedTransforms & ~PermittedTransforms.CenterScale) |
                                          PermittedTransforms.CanSkew;

                // HasFlag on a multi-bit mask is true only when the child has all bits of
                // ThreeDimensionedMask set; any such child adds the whole mask.
                if (_actualInternalElements.Any(x =>
                    x.GetPermittedTransform().HasFlag(PermittedTransforms.ThreeDimensionedMask)))
                    permittedTransforms |= PermittedTransforms.ThreeDimensionedMask;

                return permittedTransforms;
            }
        }

        /// <summary>
        /// Setting Bounds on a loaded group also rescales its children; use SetBaseBounds when only
        /// the frame should change.
        /// </summary>
        public override Rect Bounds
        {
            get => base.Bounds;
            set
            {
                // Before Loaded, for example while a saved group is restored, the new bounds are
                // stored without touching the children.
                if (IsLoaded)
                    if (!Bounds.Equals(value))
                        OnGroupElementBoundsChanged(Bounds, value);
                base.Bounds = value;
            }
        }

        /// <summary>
        /// Read access to base.Bounds, used wherever the frame must be read without the override's
        /// side effects.
        /// </summary>
        private Rect BaseBounds => base.Bounds;

        /// <summary>
        ///     是否允许组合内部选择
        /// </summary>
        public bool CanInnerSelect
        {
            // A locked group never allows inner selection, whatever the setting says.
            get => !this.GetIsLocked() && _canInnerSelect;
            private set => _canInnerSelect = value;
        }

        /// <summary>
        /// Returning null turns off layout clipping, so children reaching past the group's arranged
        /// size still render.
        /// </summary>
        protected override Geometry GetLayoutClip(Size size)
        {
            return null;
        }

        /// <summary>
        /// Inner selection is read from GroupSettings; only when it is enabled is a selection box
        /// generator fetched, otherwise the generator is set to null.
        /// </summary>
        private void GroupElement_Loaded(object sender, RoutedEventArgs e)
        {
            CanInnerSelect = this.GetSettings<GroupSettings>().IsInnerSelectionEnabled;
            if (_canInnerSelect)
                SelectionBoxGenerator = (ISelectionBoxGenerator2)this.GetSelectionBoxGenerator();
            else
                SelectionBoxGenerator = null;

            // The slide is re-resolved on each load, since the group may now sit on a different
            // slide.
            CurrentSlide = Slide.GetSlide(this);

            // Removing before adding keeps at most one subscription when Loaded fires more than
            // once.
            PropertyChanged -= GroupElement_PropertyChanged;
            PropertyChanged += GroupElement_PropertyChanged;
            RemoveHandler(BoundsChanged2Event, _boundsChangedHandler);
            AddHandler(BoundsChanged2Event, _boundsChangedHandler);
        }
        
        /// <summary>
        /// 组合自身尺寸变化时，按比例缩放内部元素，
        /// 并记录内部元素缩放后的bounds
        /// </summary>
        /// <param name="oldBounds"></param>
        /// <param name="newBounds"></param>
        private void OnGroupElementBoundsChanged(Rect oldBounds, Rect newBounds)
        {
            // Empty old bounds or a zero size on either side would divide by zero in
            // GetScaledBounds or collapse the children, so those changes leave the children alone.
            if (oldBounds.IsEmpty || oldBounds.Size == new Size() || newBounds.Size == new Size()) return;

            // A pure move (size equal within 1e-5) leaves the children alone, since their
            // positions are relative to the canvas.
            if (Nearly.Equals(oldBounds.Size, newBounds.Size, 1e-5))
                return;

            _actualInternalElements.ForEach(element =>
            {
                // The first step of a resize records the child's current bounds; later steps start
                // from the recorded value.
                if (_recordedElementBounds.ContainsKey(element) == false)
                    _recordedElementBounds.Add(element, element.Bounds);

                var recordedBounds = _recordedElementBounds[element];
                // Example: child (10, 20, 30, 40) in an old group of 100x200, with the new group
                // 50x100, gives (5, 10, 15, 20).
                var scaledBounds = GetScaledBounds(recordedBounds, oldBounds, newBounds);
                _recordedElementBounds[element] = scaledBounds;
                
                // The recorded value stays unclamped; only the applied bounds pass through
                // GetValidElementBounds.
                element.Bounds = TransformHelper.GetValidElementBounds(element, scaledBounds);
            });
        }

        /// <summary>
        /// An empty group reports a zero minimum size instead of querying an empty collection.
        /// </summary>
        private Size GetTransformMinimumSize()
        {
            if (!_actualInternalElements.Any())
                return new Size();

            return _actualInternalElements.GetTransformMinimumSize();
        }

        /// <summary>
        /// Position and size are taken as fractions of the old group size and multiplied by the new
        /// size; both rects are in canvas coordinates, so the group origin plays no part. Example:
        /// x 10 in width 100 is 0.1, so in width 300 it becomes 30.
        /// </summary>
        private Rect GetScaledBounds(Rect elementBounds, Rect oldGroupBounds, Rect newGroupBounds)
        {
            var scaleRate = new Rect(elementBounds.X / oldGroupBounds.Width, elementBounds.Y / oldGroupBounds.Height,
                elementBounds.Width / oldGroupBounds.Width, elementBounds.Height / oldGroupBounds.Height);

            return new Rect(newGroupBounds.Width * scaleRate.X, newGroupBounds.Height * scaleRate.Y,
                newGroupBounds.Width * scaleRate.Width, newGroupBounds.Height * scaleRate.Height);
        }

        /// <summary>
        /// With no parent, returns the union of the children's outline bounds as they are. With a
        /// parent, each outline is offset by the group's current Bounds position, giving a rect in
        /// the parent's coordinates. An empty actual list yields Rect.Empty.
        /// </summary>
        private Rect GetSelfBounds()
        {
            if (Parent == null)
                return _actualInternalElements.GetOutlineExternalBounds();

            var elementBounds = Rect.Empty;
            foreach (var element in _actualInternalElements)
            {
                var oeb = element.Outline.GetExternalBounds();
                var location = this.Bounds;
                oeb.Offset(location.X, location.Y);
                elementBounds.Union(oeb);
            }

            return elementBounds;
        }

        /// <summary>
        /// Maps the child's bounds through the visual tree to the slide, which gives the
        /// axis-aligned hull of the mapped corners.
        /// </summary>
        private Rect TransformBoundsFromGroupElementToSlide(Element element, GroupElement groupElement,
            Slide slide)
        {
            var srcRect = element.Bounds;
            var rect = TranslateElementBounds(element.Bounds, groupElement, slide);
            // Only a positive group rotation takes this branch; for zero or negative rotation the
            // mapped hull is returned as is.
            if (groupElement.Rotation > 0)
            {
                // 对组合进行旋转，取外部框+中心点平移
                var center = groupElement.BaseBounds.Center();
                // The hull is rotated again about the group's base center. The result keeps the
                // child's original size and is centered on the rotated hull: moving by half the
                // growth puts the original size back around the same center. Example: a child
                // 40x20 whose rotated hull is 60x50 moves by (10, 15).
                var outerRect = rect.RotateAt(groupElement.Rotation, center);
                var widthDelta = (outerRect.Width - srcRect.Width) / 2;
                var heightDelta = (outerRect.Height - srcRect.Height) / 2;
                outerRect.Offset(widthDelta, heightDelta);
                return new Rect(outerRect.Left, outerRect.Top, srcRect.Width, srcRect.Height);
            }

            return rect;
        }

        /// <summary>
        /// Re-fits the group frame to its children after they changed.
        /// </summary>
        private void AdjustActualBounds()
        {
            if (!this._actualInternalElements.Any())
                // 这会导致两个bug:
                // bug1 没有子元素的组合会变成(0,0)
                // bug2 只有一个子元素的组合会变成子元素的位置。
                // 因此需要过滤
                return;

            // Taken before the children move, so it is measured in the parent's coordinates using
            // the current Bounds position.
            var groupBounds = GetSelfBounds();
            // Smallest outline top and left among the children; every child is then shifted by
            // that amount so the top-left-most outline lands on the canvas origin. Example: min
            // left 15 and min top -5 move each child by (-15, +5).
            var top = _actualInternalElements.Min(e => e.Outline.GetExternalBounds().Top);
            var left = _actualInternalElements.Min(e => e.Outline.GetExternalBounds().Left);
            // 先区分出子元素占用的框
            _actualInternalElements.ForEach(e => e.Location = new Point(e.Location.X - left, e.Location.Y - top));
            // 组合旋转后，需要微调子元素矩阵
            if (Math.Abs(this.Rotation) > 0.000001)
            {
                // When rotated, the frame is offset by the difference between rotating it about
                // the current base center and the plain Rotate, which moves the frame rather than
                // the children.
                var center = (base.Bounds).Center();
                var normalRect = groupBounds.Rotate(Rotation);
                var tmpRect = groupBounds.RotateAt(Rotation, center);
                // 再将子元素的大概位置和组合框位置做微调
                var horizontalDiffer = tmpRect.Left - normalRect.Left;
                var horizontalTop = tmpRect.Top - normalRect.Top;
                groupBounds.Offset(horizontalDiffer, horizontalTop);
            }

            // Sets the frame without rescaling the children just shifted.
            SetBaseBounds(groupBounds);
        }

        /// <summary>
        /// Builds a GroupSaveInfo tree that mirrors the snapshot tree, with the leaf infos placed
        /// at their level in the nesting.
        /// </summary>
        public GroupSaveInfo GetSaveInfo()
        {
            // Lists the leaf elements in snapshot order by walking nested groups depth-first.
            List<Element> GetFlattenElementList()
            {
                var flatten = new List<Element>();
                foreach (var originalElement in _snapshotOriginalElements)
                    flatten.AddRange(GetInnerElements(originalElement));

                return flatten;
            }

            IEnumerable<ElementSaveInfo> ToElementSaveInfos(List<Element> elements)
            {
                return elements.Select(element =>
                {
                    var saveInfo = element.GetElementSaveInfo();
                    // Leaf infos carry no level; their order inside the tree holds their stacking
                    // instead.
                    saveInfo.Level = null;
                    return saveInfo;
                }).ToList();
            }

            // While this scope is open, bounds events in every group are ignored.
            using (_innerElementOperator.BeginUpdate())
            {
                // An empty group yields a bare GroupSaveInfo.
                if (!_actualInternalElements.Any()) return new GroupSaveInfo();

                var elementSaveInfos =
                    ToElementSaveInfos(_actualInternalElements);
                var groupSaveInfo = new GroupSaveInfo {Elements = new List<ElementSaveInfo>()};
                // Children are written in level order, and nested groups become nested
                // GroupSaveInfo entries.
                var sortedElements = GetSortedOriginalElements();
                GroupElement_ElementSaveInfos(sortedElements, elementSaveInfos, groupSaveInfo, Location);
                // The group's own frame is stored as its base bounds.
                groupSaveInfo.X = BaseBounds.X;
                groupSaveInfo.Y = BaseBounds.Y;
                groupSaveInfo.Width = BaseBounds.Width;
                groupSaveInfo.Height = BaseBounds.Height;
                groupSaveInfo.Id = Id;
                // Lets SetSaveInfo on this same instance reuse the live element objects instead of
                // building new ones.
                groupSaveInfo.ReorganizedElementSource =
                    new GroupElementReorganizedElementSource(this, GetFlattenElementList());
                return groupSaveInfo;
            }
        }

        /// <summary>
        /// Live elements are offered for reuse only when the save info was produced by this very
        /// instance; otherwise every element is rebuilt from the stored data.
        /// </summary>
        public void SetSaveInfo(GroupSaveInfo saveInfo)
        {
            IReadOnlyList<Element> reorganizedElementList = null;
            var source = saveInfo.ReorganizedElementSource;
            if (source != null)
                if (source.OriginGroupElement == this)
                    reorganizedElementList = source.ReorganizedElementList;

            SetSaveInfo(saveInfo, reorganizedElementList);
        }


        /// <summary>
        /// Restores a group from saved data, reusing live elements by id where allowed, and
        /// regroups them.
        /// </summary>
        internal void SetSaveInfo(GroupSaveInfo saveInfo,
            [CanBeNull] IReadOnlyList<Element> reorganizedElementList)
        {
            // Flattens the saved tree to leaf infos; each one either updates the reusable live
            // element with the same id or builds a new element. Entries whose ToElement returns
            // null are dropped.
            List<Element> ToElements(GroupSaveInfo groupSaveInfo)
            {
                var elements = new List<Element>();
                var originalList = new List<ElementSaveInfo>();
                GetAtomicElements(groupSaveInfo.Elements, originalList);
                originalList.ForEach(e =>
                {
                    var element = ToProperQueryElement(e.Id);
                    if (element == null)
                        element = e.ToElement();
                    else
                        element.SetElementSaveInfo(e);

                    if (element != null)
                        elements.Add(element);
                });
                return elements;
            }

            // Reuse needs both a live list and enabled inner selection; otherwise null is returned
            // and the element is rebuilt.
            [CanBeNull]
            Element ToProperQueryElement(string id)
            {
                if (reorganizedElementList != null && CanInnerSelect)
                    return reorganizedElementList.FirstOrDefault(t => t.Id == id);

                return null;
            }

            // Rebuilds the snapshot tree from the saved tree. Each nested GroupSaveInfo yields a
            // reused or new GroupElement whose lists and canvas are reset; it is added to the
            // parent's snapshot and filled recursively. Leaf infos are matched by id against the
            // already built elements, and ids with no match are skipped.
            void OverrideElementList(IEnumerable<ElementSaveInfo> elementSaveInfos, List<Element> elements,
                List<Element> originalElements)
            {
                foreach (var elementSaveInfo in elementSaveInfos)
                    switch (elementSaveInfo)
                    {
                        case GroupSaveInfo groupSaveInfo:
                            {
                                var groupElement = (GroupElement)ToProperQueryElement(groupSaveInfo.Id) ??
                                                   new GroupElement();
                                groupElement._actualInternalElements = new List<Element>();
                                groupElement._snapshotOriginalElements = new List<Element>();
                                groupElement.RemoveAllFromInternalContainer();
                                originalElements.Add(groupElement);
                                OverrideElementList(groupSaveInfo.Elements, elements,
                                    groupElement._snapshotOriginalElements);
                            }
                            break;
                        default:
                            {
                                var originalElement =
                                    elements.Find(e => e.Id == elementSaveInfo.Id);
                                if (originalElement != null)
                                    originalElements.Add(originalElement);
                            }
                            break;
                    }
            }

            // Groups restored inside this scope open a nested scope of their own in Group; the
            // shared count returns to zero only when both scopes close.
            using (_innerElementOperator.BeginUpdate())
            {
                // A null save info returns before anything changes; the using still closes its
                // scope.
                if (saveInfo == null) return;

                // Only top-level entries are counted, so a saved group must list at least two
                // entries at its first level even when a nested group holds more.
                if ((saveInfo.Elements == null) || !saveInfo.Elements.Any())
                    throw new InvalidOperationException($"不能将空的 {nameof(saveInfo.Elements)} 集合恢复成一个组合。");
                if (saveInfo.Elements.Count < 2)
                    throw new InvalidOperationException(
                        $"组合功能至少需要包含两个元素。然而存储只包含 {saveInfo.Elements.Count} 个元素");

                // 这个点是用于将所有相对坐标转化为绝对坐标的点，
                // map中保存的是每个元素的绝对坐标
                var dicPoints = new Dictionary<string, Point>();
                // 生成点-某元素的绝对坐标
                GetPointDictionary(saveInfo.Elements, dicPoints);
                // 生成所有Element（状态与保存时的状态一致了，包括子-子组合）
                _actualInternalElements = ToElements(saveInfo);
                // If entries were dropped while building and fewer than two leaf elements remain,
                // the restore fails.
                if (_actualInternalElements.Count < 2)
                    throw new InvalidOperationException(
                        $"组合内由于存储元素异常，导致组合内不足两个元素，无法构成组合");

                // 此时可能节点会发生异常（状态无法还原）
                _actualInternalElements.ForEach(e => e.Location = dicPoints[e.Id]);

                //生成原始_snapshotOriginalElements
                _snapshotOriginalElements = new List<Element>();
                // The element list now holds every leaf; this builds the nested snapshot tree on
                // top of it.
                OverrideElementList(saveInfo.Elements, _actualInternalElements, _snapshotOriginalElements);


                // The canvas is emptied so Group can re-add the children in order.
                RemoveAllFromInternalContainer();
                // The saved position and size are applied as they are, through SetBaseBounds, so
                // the children are not rescaled.
                Location = new Point(saveInfo.X, saveInfo.Y);
                SetBaseBounds(new Rect(saveInfo.X, saveInfo.Y, saveInfo.Width, saveInfo.Height));
                // The flag makes Group keep the restored relative positions instead of shifting
                // them from slide coordinates.
                _isInitializing = true;
                Group();
                _isInitializing = false;
            }
        }

        /// <summary>
        /// Tapped acts on children only after this has been called.
        /// </summary>
        public void Selected()
        {
            IsSelfSelected = true;
        }

        /// <summary>
        /// Clears every child's inner selection, takes text editors out of edit mode, and detaches
        /// the slide's selection box layer once it holds no boxes.
        /// </summary>
        public void Unselected()
        {
            IsSelfSelected = false;
            foreach (var innerElement in _actualInternalElements)
            {
                innerElement.SetIsGroupInnerSelected(false);
                ExitEditMode(innerElement);
            }

            CurrentSlide.DetachSelectionBoxLayerWhenEmpty();
        }

        /// <summary>
        /// Hidden keeps the box in layout; on show, UpdateLayout forces a measure before the next
        /// render. Children without a registered box are ignored.
        /// </summary>
        private void SetInnerSelectionVisiblity(Element element, bool visible)
        {
            var uiElement = (UIElement)_innerSelectedElementsInfo.Get<ISelectionBox>(element);
            if (uiElement == null)
                return;

            if (visible)
            {
                uiElement.Visibility = Visibility.Visible;
                uiElement.UpdateLayout();
            }
            else
            {
                uiElement.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>通知组合元素某个支持内部选中逻辑的元素被选中了。</summary>
        /// <param name="innerElement">在此组合元素内的元素。</param>
        public override void InnerSelect([CanBeNull] Element innerElement)
        {
            // A null element is ignored.
            if (innerElement == null)
                return;

            // A child is marked inner-selected and reported upward as the only selection; when the
            // group itself is passed, all leaf children are reported.
            if (!ReferenceEquals(innerElement, this))
            {
                // 这里是GroupElement进行编辑模式的编辑。也就是子元素的处理。
                // 设置为IsSelected = true 会导致子元素（比如文本框）选中后自动进入编辑模式。
                innerElement.SetIsGroupInnerSelected(true);

                // 确保内部的元素的选中操作器向上汇报选择框。
                this.InnerSelect(this, new[] { innerElement });
            }

            // 这里是切换模式，是UIElement的逻辑，在UIElement设置IsSeleced会自动设置组合的选中
            else
            {
                // 这里是组合元素向上汇报的时候也调用了当前这个函数
                this.InnerSelect(this, _actualInternalElements.ToArray());
            }
        }

        /// <summary>
        /// Groups, optionally adds the group to the current slide, and returns a result whose Undo
        /// ungroups this same instance.
        /// </summary>
        public override ElementGroupingResult Group(bool isAutoAddToSlide)
        {
            Group();

            if (isAutoAddToSlide)
                CurrentSlide.Add(this);

            return new GroupResult(CurrentSlide, this);
        }

        /// <summary>
        /// The returned result keeps only the ids of the ungrouped elements; with auto-select,
        /// those elements are appended to the slide selection.
        /// </summary>
        public override ElementGroupingResult Ungroup(bool isNewLevelRequired, bool isAutoSelect = true)
        {
            var list = UngroupInternal(isNewLevelRequired);

            if (isAutoSelect)
                CurrentSlide.AppendSelect(list.ToArray());

            return new UnGroupResult(CurrentSlide, this, list);
        }

        /// <summary>
        ///     将元素进行组合。
        /// </summary>
        public override void Group()
        {
            // The frame starts at the top-left of the children's outline union; assigning Bounds
            // goes through the override, so on a loaded group whose size differs the children are
            // rescaled as well.
            void SetSelfBounds(List<Element> elements)
            {
                var groupRect = elements.GetOutlineExternalBounds();
                var location = groupRect.Location;
                Location = location;
                Bounds = GetSelfBounds();
            }

            // Nested groups are taken apart first, depth-first, before each element leaves its
            // parent.
            void RemoveElementFromParent(List<Element> elements)
            {
                foreach (var element in elements)
                    RemoveFromParent(element);
            }

            // The canvas is emptied, then each child is flagged as inner, shifted into group
            // coordinates unless restoring, and added to the canvas and the internal level
            // storage.
            void AddElements(List<Element> elements)
            {
                RemoveAllFromInternalContainer();
                elements.ForEach(e =>
                {
                    e.SetIsGroupInnerElement(true);
                    //这里要确保position的转化先于添加进入组合
                    if (!_isInitializing)
                        CoordinateFromSlideToGroupElement(e);
                    AddToInternalContainer(e);
                });
            }

            // Order matters: map the children to slide coordinates, compute the frame, detach the
            // children from their parents, restore their bounds, then add them to the canvas in
            // group coordinates.
            using (_innerElementOperator.BeginUpdate())
            {
                if (!_isInitializing)
                {
                    // The group is inserted before the element that sat above the topmost grouped
                    // element, so it takes the grouped elements' place in z-order; with nothing
                    // above, no level is set.
                    var topElement = LevelManager.GetTopElement(CurrentSlide, _snapshotOriginalElements);
                    var upperLevelElement = CurrentSlide.LevelStorage.GetUpLevelElement(topElement);

                    if (upperLevelElement != null)
                        LevelManager.SetInitializedLevelProperties(this,
                            InitializedLevelProperties.AddBefore(upperLevelElement));

                    CurrentSlide?.RaiseEvent(new ElementGroupChangedRoutedEventArgs(GroupEvents.GroupingEvent, this,
                        _actualInternalElements));
                }

                // PM确认需求：
                // 1、如果加入组合的时候已经是旋转的状态，那么最终还原的时候需要加入蒙版旋转回去，也就是说，子元素的旋转状态要确认
                // 2、如果是已经有旋转的子元素，参与组合之后，自身变为0度旋转
                CoordinateFromGroupElementToSlide(_actualInternalElements);
                // The previous step mapped any child still inside an old group to slide
                // coordinates and added that group's rotation, so the frame is computed from slide
                // positions.
                if (!_isInitializing) SetSelfBounds(_actualInternalElements);
                // 先录入坐标，防止从容器中remove后坐标改变
                var tmpBounds = new Dictionary<Element, Rect>();
                // Bounds are captured first because leaving a container can change a child's
                // position.
                _actualInternalElements.ForEach(e =>
                {
                    tmpBounds.Add(e, e.Bounds);
                });
                // Detaches the snapshot originals, recursing into nested groups so their leaves
                // leave their canvases.
                RemoveElementFromParent(_snapshotOriginalElements);
                // Puts back the bounds captured before detaching.
                _actualInternalElements.ForEach(e =>
                {
                    e.Bounds = tmpBounds[e];
                });
                // Shifts each child into group coordinates, unless restoring, and adds it to the
                // canvas.
                AddElements(_actualInternalElements);
                // Raised after the children are in place, pairing with the grouping event raised
                // before.
                CurrentSlide?.RaiseEvent(new ElementGroupChangedRoutedEventArgs(GroupEvents.GroupedEvent, this,
                    _actualInternalElements));
            }
        }

        /// <summary>
        /// Re-runs Initialize, so this instance can be regrouped from a new element list, as undo
        /// and redo do.
        /// </summary>
        public void Group([NotNull] IEnumerable<Element> elements)
        {
            Initialize(elements);

            Group();
        }

        /// <summary>
        /// Removes the element from its nearest GroupElement ancestor, then from its Slide
        /// ancestor, then from the current slide if it holds it. An element that is in none of
        /// these throws only in debug builds and is otherwise ignored.
        /// </summary>
        private void SimpleRemoveFromParent(Element element)
        {
            // An element with no parent is left as is.
            if (element.Parent == null)
                return;

            var groupPanel = element.Parent.VisualAncestor<GroupElement>();
            if (groupPanel != null)
            {
                groupPanel.Remove(element);
                return;
            }

            var slide = element.Parent.VisualAncestor<Slide>();
            if (slide != null)
            {
                slide.Remove(element);
                return;
            }

            if (CurrentSlide.Contains(element))
            {
                CurrentSlide.Remove(element);
                return;
            }
            if (DebuggingProperties.IsDebug) throw new ArgumentException("不能移除一个没有在组合元素和页面找到的元素");
        }

        /// <summary>
        /// A nested group's originals are removed depth-first before the group itself.
        /// </summary>
        private void RemoveFromParent(Element element)
        {
            if (element is GroupElement childGroupElement)
                foreach (var childElement in childGroupElement._snapshotOriginalElements)
                    RemoveFromParent(childElement);

            SimpleRemoveFromParent(element);
        }

        /// <summary>
        /// Clears both inner flags and drops the element from the actual list and the canvas; the
        /// snapshot list is not changed here.
        /// </summary>
        private void Remove(Element element)
        {
            element.SetIsGroupInnerElement(false);
            element.SetIsGroupInnerSelected(false);
            _actualInternalElements.Remove(element);
            RemoveFromInternalContainer(element);
        }

        /// <summary>
        /// Moves an element into another group's canvas and actual list; the canvas add also
        /// registers it with that group's level storage.
        /// </summary>
        private void Add(Element element, GroupElement groupElement)
        {
            element.SetIsGroupInnerElement(true);
            element.SetIsGroupInnerSelected(false);
            // 流程：
            // 1、直接向显示组合中添加（真实容器是显示容器）
            // 2、加入实际的内部元素列表
            groupElement.AddToInternalContainer(element);
            groupElement._actualInternalElements.Add(element);
        }

        /// <summary>
        /// Rebuilds the canvas from the actual list, shifting each child by the group Location
        /// unless restoring.
        /// </summary>
        private void AddToContainer()
        {
            RemoveAllFromInternalContainer();
            _actualInternalElements.ForEach(element =>
            {
                //这里要确保position的转化先于添加进入组合
                if (!_isInitializing)
                    element.Location = new Point(element.Location.X - Location.X, element.Location.Y - Location.Y);
                element.SetIsGroupInnerElement(true);
                AddToInternalContainer(element);
            });
        }

        /// <summary>
        /// The coordinates are mapped while the element is still in the canvas, because the mapping
        /// needs its visual ancestry; only then is it removed and added to the slide.
        /// </summary>
        private void AppendToSlideFromGroupElement(Element element, bool isElementUseNewLevel)
        {
            CoordinateFromGroupElementToSlide(element);
            Remove(element);
            AddToSlide(element, isElementUseNewLevel);
        }

        /// <summary>
        /// With a new level required, the slide's level storage moves the element down relative to
        /// this group.
        /// </summary>
        private void AddToSlide(Element element, bool isNewLevelRequired)
        {
            var slide = CurrentSlide;
            slide.Add(element);

            if (isNewLevelRequired)
                slide.LevelStorage.MoveDown(element, this);
        }

        /// <summary>
        /// Breaks the group into its snapshot originals, restores their rotation and position on
        /// the slide, and removes the group.
        /// </summary>
        private IList<Element> UngroupInternal(bool isNewLevelRequired)
        {
            // Flattens a nested group's originals into the target group: each leaf is removed from
            // this group and added to the target's canvas and actual list.
            void AppendToGroupElement(GroupElement targetGroupElement, IEnumerable<Element> originalElements)
            {
                foreach (var x in originalElements)
                    if (x is GroupElement groupElement)
                    {
                        AppendToGroupElement(targetGroupElement, groupElement._snapshotOriginalElements);
                    }
                    else
                    {
                        Remove(x);
                        Add(x, targetGroupElement);
                    }
            }

            // 这个方法需要支持打算拆组后同时存在组合元素的多个选择框
            // 整理内部元素的位置与角度

            // 最终的结果是返回“原始元素”

            // 关键是从解组的方向看问题：
            // 情况1.
            //  如果组合去掉了某一层，就需要处理相关节点
            //  至此，保持的解组当前层，这些不关心当前层的内容，只需要知道自身原始元素有哪些即可
            // 情况2.
            //  如果打算解出内部组合的所有组合，就需要处理整个节点的内容

            // 为了确保不和实际节点有关系，磨平等操作，需要根据GetAtomicElements方法对元素分类，增加的List记录的原始节点，不需要处理，否则需要处理。
            // 情况1与情况2，只需要确认节点挂到谁下方，因为元素本身就是可见的，而对待删除的组合，无需关注。
            void InnerElementAdaptRotation(List<Element> groupInnerElements, double groupElementRotation)
            {
                // Rotation is about the origin (0, 0): each child's slide bounds are rotated back
                // by the angle and united into one hull.
                var center = new Point();
                var tmpRect = Rect.Empty;
                // 先求包围矩形的中心点
                groupInnerElements.ForEach(e =>
                {
                    var tmpBounds = TransformBoundsFromGroupElementToSlide(e, this, CurrentSlide);
                    // 计算两个集合的元素边界中较大的那个
                    tmpRect.Union(tmpBounds.RotateAt(-groupElementRotation, center));
                });

                // The hull center is rotated forward by the angle to give the center used for
                // every child.
                var oriPoint = tmpRect.Center();
                var matrix = Matrix.Identity;
                matrix.RotateAt(groupElementRotation, center.X, center.Y);
                var newCenter = oriPoint * matrix;
                // 这种粗暴的解决方式会导致上层的组合旋转框框在每次组合之后错误放大（因为组合会修改上层组合的Bounds），
                // 因此，其需要不断校正，从从上层到下层的方向的不断校正的过程
                groupInnerElements.ForEach(e =>
                {
                    // 先修改角度
                    e.Rotation -= groupElementRotation;
                    // Each child's rotation is reduced by the angle, and its slide bounds are
                    // rotated back about the common center.
                    var tmpBounds = TransformBoundsFromGroupElementToSlide(e, this, CurrentSlide)
                        .RotateAt(-groupElementRotation, newCenter);
                    // The child keeps its size; only its center moves to the center of the rotated
                    // rect.
                    var originalRect = e.Bounds;
                    // 然后修改位置
                    e.Bounds = new Rect(tmpBounds.Center().X - originalRect.Width / 2,
                        tmpBounds.Center().Y - originalRect.Height / 2, originalRect.Width, originalRect.Height);
                });
            }


            // Keeps bounds syncing muted while children move between containers.
            using (_innerElementOperator.BeginUpdate())
            {
                // Level order decides the order in which the originals are put back on the slide.
                List<Element> sortedOriginalElements = this.GetSortedOriginalElements();
                // 抛出事件，允许业务层进行处理
                if (CurrentSlide != null)
                {
                    // The ungrouping event is raised on the group itself before anything moves.
                    RaiseEvent(new ElementGroupChangedRoutedEventArgs(GroupEvents.UngroupingEvent, this,
                        _actualInternalElements));
                    if (isNewLevelRequired)
                        ExtractElementsToCorrectLayers(CurrentSlide, sortedOriginalElements);
                }

                // Captured before the rotation is temporarily reset below.
                var groupCenter = BaseBounds.Center();


                // Inner selection is cleared on every child before it leaves.
                _actualInternalElements.ForEach(e => { e.SetIsGroupInnerSelected(false); });


                // Nested groups survive as groups on the slide; leaf elements go straight back to
                // the slide.
                foreach (var element in sortedOriginalElements)
                    switch (element)
                    {
                        case GroupElement shouldRemoveGroupElement:
                            {
                                // 要考虑父元素对其的影响
                                // 需要旋转一定角度
                                if (Rotation > 0)
                                {
                                    // Leaf elements of the nested group, used to re-fit it.
                                    var list = new List<Element>();
                                    GetAtomicElements(shouldRemoveGroupElement._snapshotOriginalElements, list);
                                    // The outer rotation is set to zero while the children are
                                    // mapped, so the mapping leaves it out, and is put back at the
                                    // end of this branch.
                                    var originGroupElementRotation = Rotation;
                                    Rotation = 0;
                                    //先对子组合做一个先进的修改，这个修改可能会在下一步被修改的更加精确
                                    var groupElementRotation = shouldRemoveGroupElement.Rotation;
                                    // The nested group's own rotation is first folded into its
                                    // leaves.
                                    InnerElementAdaptRotation(list, groupElementRotation);
                                    shouldRemoveGroupElement.Bounds = list.GetOutlineExternalBounds();
                                    // 统一让list中的元素不添加当前组合的旋转
                                    var newBounds = list.GetOutlineExternalBounds();
                                    // The hull center, rotated about the outer group's center by
                                    // the outer rotation, gives the offset the whole nested group
                                    // must move by.
                                    var rotatedCenter = newBounds.Rotate(-originGroupElementRotation).Center();
                                    var newCenter = GeometryCalculatorExtensions.Rotate(rotatedCenter, groupCenter,
                                        originGroupElementRotation);
                                    var offsetVector = newCenter - rotatedCenter;
                                    // The nested group now carries the outer rotation, and it
                                    // moves by the offset together with its leaves below.
                                    shouldRemoveGroupElement.Rotation = shouldRemoveGroupElement.Rotation + originGroupElementRotation;
                                    shouldRemoveGroupElement.Location = shouldRemoveGroupElement.Location + offsetVector;
                                    shouldRemoveGroupElement.Bounds = new Rect(shouldRemoveGroupElement.Location.X,
                                        shouldRemoveGroupElement.Location.Y, newBounds.Width, newBounds.Height);

                                    //修改组合内部会用到诸如AddToSlide的方法，需要提前内部调整Bounds的状态
                                    AppendToGroupElement(shouldRemoveGroupElement,
                                        shouldRemoveGroupElement._snapshotOriginalElements);

                                    // The leaves move by the same offset as their nested group.
                                    list.ForEach(e =>
                                    {
                                        //修改子组合子元素的坐标
                                        e.Location = e.Location + offsetVector;
                                    });

                                    // Re-fits the nested group's frame before it goes on the
                                    // slide.
                                    shouldRemoveGroupElement.AdjustActualBounds();


                                    // The nested group is added to the slide as one element.
                                    AddToSlide(shouldRemoveGroupElement, isNewLevelRequired);
                                    //最后再将原来是组合的记录复原
                                    this.Rotation = originGroupElementRotation;
                                }
                                else
                                {
                                    // Without outer rotation, only the nested group's own rotation
                                    // is folded into its leaves.
                                    var list = new List<Element>();
                                    GetAtomicElements(shouldRemoveGroupElement._snapshotOriginalElements, list);
                                    InnerElementAdaptRotation(list, shouldRemoveGroupElement.Rotation);
                                    var elementBounds = list.GetOutlineExternalBounds();
                                    // The nested group's frame is set to the leaf hull before the
                                    // leaves move into it.
                                    shouldRemoveGroupElement.Location = elementBounds.Location;
                                    shouldRemoveGroupElement.Bounds = elementBounds;
                                    // 此处组合已经是顶级组合，解组之后已经无需关注这个组合的旋转属性，不需要删除与增加操作
                                    AppendToGroupElement(shouldRemoveGroupElement,
                                        shouldRemoveGroupElement._snapshotOriginalElements);
                                    // Shifts the leaves to the canvas origin and sets the frame.
                                    shouldRemoveGroupElement.AdjustActualBounds();

                                    // The nested group is added to the slide as one element.
                                    AddToSlide(shouldRemoveGroupElement, isNewLevelRequired);
                                }
                            }
                            break;
                        default:
                            // A leaf element is mapped to slide coordinates, taken out of the
                            // canvas and added to the slide.
                            AppendToSlideFromGroupElement(element, isNewLevelRequired);
                            break;
                    }


                // AppendToSlide只是添加了元素到container中，此处只需要移除自身
                if (CurrentSlide.Contains(this)) CurrentSlide.Remove(this);

                // Returns the top-level snapshot originals, nested groups included as single
                // entries, not the flattened leaves.
                var ungroupedElements = new List<Element>();
                ungroupedElements.AddRange(_snapshotOriginalElements);
                // 抛出事件，允许业务层进行处理
                if (CurrentSlide != null)
                    CurrentSlide.RaiseEvent(new ElementGroupChangedRoutedEventArgs(GroupEvents.UngroupedEvent, this,
                        _actualInternalElements));

                return ungroupedElements;
            }
        }

        /// <summary>
        /// Always asks for new levels, does not select, and returns no undo result.
        /// </summary>
        public override IList<Element> Ungroup()
        {
            return UngroupInternal(true);
        }

        /// <summary>
        /// Each original is inserted before the element that sits above the group. When the group
        /// is already topmost, the levels are left unchanged.
        /// </summary>
        private void ExtractElementsToCorrectLayers(Slide slide, List<Element> elements)
        {
            var nextupElement = slide.LevelStorage.GetUpLevelElement(this);
            if (nextupElement != null)
                foreach (var element in elements)
                    LevelManager.SetInitializedLevelProperties(element,
                        InitializedLevelProperties.AddBefore(nextupElement));
        }

        /// <summary>
        /// Removes the element from the canvas only; the internal level storage is untouched.
        /// </summary>
        private void RemoveFromInternalContainer(Element element)
        {
            _internalPart.Children.Remove(element);
        }

        /// <summary>
        /// Every canvas add also registers the element with the internal level storage.
        /// </summary>
        private void AddToInternalContainer(Element element)
        {
            _internalPart.Children.Add(element);
            InternalLevelStorage.AddElement(element);
        }

        /// <summary>
        /// Clears the canvas only; the actual list and the level storage are untouched.
        /// </summary>
        private void RemoveAllFromInternalContainer()
        {
            _internalPart.Children.Clear();
        }

        /// <summary>
        /// Lazy depth-first walk over the snapshot tree that yields leaves in snapshot order.
        /// Example: [A, G2[B, C], D] yields A, B, C, D.
        /// </summary>
        internal static IEnumerable<Element> GetInnerElements(Element element)
        {
            if (element is GroupElement groupElement)
            {
                foreach (var originalElement in groupElement._snapshotOriginalElements)
                    foreach (var innerElement in GetInnerElements(originalElement))
                        yield return innerElement;
            }
            else
            {
                yield return element;
            }
        }

        /// <summary>
        /// Eager form of the same walk; it appends to the given list without clearing it.
        /// </summary>
        private void GetAtomicElements(IEnumerable<Element> elements, List<Element> list)
        {
            foreach (var element in elements)
                if (element is GroupElement groupElement)
                    GetAtomicElements(groupElement._snapshotOriginalElements, list);
                else
                    list.Add(element);
        }

        /// <summary>
        /// Same flattening for save infos: GroupSaveInfo entries are expanded and leaf infos
        /// appended in order.
        /// </summary>
        private void GetAtomicElements(IEnumerable<ElementSaveInfo> elementSaveInfos, List<ElementSaveInfo> list)
        {
            foreach (var elementSaveInfo in elementSaveInfos)
                if (elementSaveInfo is GroupSaveInfo groupSaveInfo)
                    GetAtomicElements(groupSaveInfo.Elements, list);
                else
                    list.Add(elementSaveInfo);
        }

        /// <summary>
        /// Maps each element in turn; elements outside any group are left unchanged.
        /// </summary>
        private void CoordinateFromGroupElementToSlide(IEnumerable<Element> elements)
        {
            foreach (var element in elements)
                CoordinateFromGroupElementToSlide(element);
        }

        /// <summary>
        ///     将元素的坐标系从 GroupElement 转换为 Slide
        /// </summary>
        /// <param name="element"></param>
        private void CoordinateFromGroupElementToSlide(Element element)
        {
            // Only an element inside a GroupElement is mapped; its rotation gains the group's
            // rotation.
            if (element.VisualAncestor<GroupElement>() is { } groupElement)
            {
                var rect = TransformBoundsFromGroupElementToSlide(element, groupElement, CurrentSlide);
                element.Rotation += groupElement.Rotation;
                // A mapped rect of zero width or height leaves the bounds unchanged, though the
                // rotation has already been added.
                if (!(Nearly.Equals(rect.Width, 0) || Nearly.Equals(rect.Height, 0))) element.Bounds = rect;
            }
        }

        /// <summary>
        ///     将内部元素的bounds从当前组合元素的坐标系转换为 Slide 的坐标系，并考虑到自身的旋转
        /// </summary>
        public (Rect bounds, double rotation) TranslateBoundsToSlide(Element element)
        {
            // The element must be in the actual list and have a GroupElement ancestor, otherwise
            // ArgumentException is thrown. The element itself is not changed; the slide rect and
            // the summed rotation are returned.
            if (_actualInternalElements.Contains(element))
            {
                // element <-> groupElement
                if (element.VisualAncestor<GroupElement>() is { } groupElement)
                {
                    var rect = TransformBoundsFromGroupElementToSlide(element, groupElement, this.CurrentSlide);
                    var rotation = element.Rotation + groupElement.Rotation;
                    return (rect, rotation);
                }
            }

            throw new ArgumentException("元素不属于组合框", nameof(element));
        }

        /// <summary>
        /// Shifts by this group's Location.
        /// </summary>
        private void CoordinateFromSlideToGroupElement(Element element)
        {
            CoordinateFromSlideToGroupElement(element, this);
        }

        /// <summary>
        /// Example: an element at (120, 80) in a group at (100, 50) moves to (20, 30); its size is
        /// unchanged.
        /// </summary>
        private void CoordinateFromSlideToGroupElement(Element element, GroupElement groupElement)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));

            // 适当平移元素位置，(0,0) -> (-x, -y)
            element.Location = new Point(element.Location.X - groupElement.Location.X,
                element.Location.Y - groupElement.Location.Y);
            // 但元素尺寸暂时保持不变
        }

        /// <summary>
        /// Turns a tap on a selected group into inner selection of the child under the pointer.
        /// </summary>
        public void Tapped(ModeInputEventArgs e)
        {
            // 这里判断自己是否已经选中，是因为外部可能已经选中了该元素，且将上一个已经选中的最新的元素未取消，导致无法修改状态，无法触发编辑状态
            // 好处，这样可以避免无选中、双击等时候误触需要隐藏的Slide下的元素的编辑状态
            // 缺点，如果不层级选择可能会有问题，不过目前先默认层级选择，后续再说

            if (!IsSelfSelected)
                return;
            // Both conditions are needed: the group must already be selected, and inner selection
            // must be allowed (setting on and group not locked).
            if (!CanInnerSelect) return;
            // 为了避免内部被操作的元素，因此仅仅判断组合元素是否被命中
            // 测试备忘：
            // 1. 在白板中新建一个 GroupElement（使用两个元素，其中一个是图形，另一个是图片）。
            // 2. 向 GroupElement 添加一个紫色手绘线（在添加之前手绘线已经有一个黑色线段了，这样手绘线就变成了两个碎片）。
            // 3. 试图选中黑色线段碎片： 新的命中测试流程：会先命中黑色线段碎段，然后向上搜索发现碎片的第一个组合元素是 GroupElement。
            //    由于 GroupElement 是极少数支持内部选择的元素类型，所以命中测试将会返回 innerReceiver 为 GroupElement 类型的实例。
            // 4. 试图选中两组碎片中的一组： 注意此时因为手绘线开启了内部选择，所以命中黑色线段中的其中一段碎片的时候会继续向上搜索。
            //    而当继续向上搜索时会先发现碎片的第一个组合元素是 PathElement（即手绘线），然后才是 GroupElement。
            //    此时返回的命中结果是 PathElement
            var inner = CurrentSlide.HitElement(e.Position);
            // The hit element is narrowed to the element within this group that should take the
            // tap; when nothing is found, the tap ends.
            inner = ElementGroupExtensions.FindDirectChild(this, inner);

            if (inner == null)
                return;

            // A hit that resolves to the group itself means no child took the hit test; the
            // exception message lists the distinct child type names, one per line.
            if (ReferenceEquals(inner, this))
            {
                var types = new List<string>();
                foreach (var element in _actualInternalElements)
                {
                    var elementType = element.GetType().Name;
                    if (!types.Contains(elementType))
                        types.Add(elementType);
                }

                var stringBuilder = new StringBuilder();
                types.ForEach(elementTypeString =>
                {
                    stringBuilder.Append($"{Environment.NewLine}{elementTypeString}");
                });
                throw new InvalidOperationException("组合内部可能存在命中测试异常的元素,内部元素类型包含有:" + stringBuilder);
            }

            // Holding Shift or Control toggles a child in or out of the selection instead of
            // replacing it.
            var multipleSelection = CanMultipleSelection();
            // Tapping an already selected child without modifiers forwards the tap to that child
            // when it handles taps, and the selection stays as it is.
            if (inner.IsGroupInnerSelected() && !multipleSelection)
            {
                (inner as ISelectionTapping)?.Tapped(e);
                return;
            }

            // Every other child leaves text edit mode.
            _actualInternalElements.ForEach(innerElement =>
            {
                if (Equals(innerElement, inner) == false)
                    ExitEditMode(innerElement);
            });

            if (multipleSelection)
            {
                // Toggle: a selected child is unselected and the other way round.
                inner.SetIsGroupInnerSelected(!inner.IsGroupInnerSelected());
            }
            else
            {
                // Single selection: every child is cleared first, then the tapped one is set.
                _actualInternalElements.ForEach(element => { element.SetIsGroupInnerSelected(false); });
                inner.SetIsGroupInnerSelected(true);
            }

            // Reports the current inner selection upward, or the group alone when nothing is left
            // selected.
            if (_innerSelectedElements.Any())
                this.InnerSelect(this, _innerSelectedElements.ToArray());
            else
                InnerSelect(this);
        }

        /// <summary>
        /// Either modifier is enough; the other modifiers are ignored.
        /// </summary>
        private bool CanMultipleSelection()
        {
            return (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift ||
                   (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
        }

        /// <summary>
        /// Applies the single-element version to each element in turn.
        /// </summary>
        private void ExitEditMode(IEnumerable<Element> elements)
        {
            foreach (var element in elements)
                ExitEditMode(element);
        }

        /// <summary>
        /// Only IPaintTextEditors children are affected: every text editor they contain is made
        /// non-editable.
        /// </summary>
        private void ExitEditMode(Element element)
        {
            if (element is IPaintTextEditors paintTextEditor)
                paintTextEditor.GetContainsTextEditors().ForEach(x => { x.IsEditable = false; });
        }

        /// <summary>
        ///     当外部组合开始操作时需要事先调整自身的状态
        /// </summary>
        /// <param name="args"></param>
        public void TransformStarted(TransformRoutedEventArgs args)
        {
            // With inner selection off, the flag stays false, so TransformCompleted also returns
            // early.
            if (!CanInnerSelect)
                return;

            _isInnerTransformed = true;

            // When the group is not among the transforming elements, the resize records start
            // fresh for this transform.
            if (!args.TransformingElements.Contains(this))
                _recordedElementBounds.Clear();


            // 操作之前预先调用GetTransformMinimumSize，将之前引擎运算的最小尺寸保存下来
            // 这里主要是为了解决使用命中测试确定最小尺寸导致实际绘制和命中测试范围不符合的问题
            SetValue(TransformHelper.TransformMinimumSizeProperty, GetTransformMinimumSize());
            // Children that react to transforms receive the start notification too.
            _actualInternalElements.ForEach(e => (e as ITransformSensitive)?.TransformStarted(args));
            // The group's own selection box is hidden while the transform runs.
            SelectionBoxGenerator?.HideSelectionBox(this);
            // 多个元素同时旋转的时候，子元素进入编辑模式需要退出编辑操作，退出编辑模式操作的不仅仅选中时只允许单选
            // 这是为了修复这种情况：操作一个编辑了文字的组合框的时候，由于编辑文字的组合框子元素总有一部分没有退出编辑模式。导致暴露出退出编辑模式
            if (args.TransformingElements.Contains(this))
                _actualInternalElements.ForEach(element => { element.SetIsGroupInnerSelected(false); });

            // 多个元素同时操作的时候，子元素产生的选择框需要隐藏
            if (args.PrimaryBehavior == TransformBehavior.Manipulate &&
                !args.TransformingElements.Contains(this))
                _actualInternalElements.ForEach(e => { SetInnerSelectionVisiblity(e, false); });
        }

        /// <summary>
        ///     当外部组合结束操作时需要确认自身的状态
        /// </summary>
        /// <param name="args"></param>
        public void TransformCompleted(TransformRoutedEventArgs args)
        {
            // Only a completed transform whose start set the flag is handled, so a start and a
            // completion always come as a pair.
            if (!CanInnerSelect)
                return;

            if (!_isInnerTransformed)
                return;
            _isInnerTransformed = false;

            // Children that react to transforms receive the completion notification.
            _actualInternalElements.ForEach(e => { (e as ITransformSensitive)?.TransformCompleted(args); });
            SelectionBoxGenerator?.ShowSelectionBox(this);
            // The scope keeps AdjustActualBounds' moves of the children from scheduling another
            // sync.
            using (_innerElementOperator.BeginUpdate())
            {
                AdjustActualBounds();
                // 多个元素同时旋转结束的时候，子元素的选择框需要显示出来并且更新
                _actualInternalElements.ForEach(e => { SetInnerSelectionVisiblity(e, true); });

                // Re-places every selected child's box for the group's final position and
                // rotation.
                ReselectInnerElements();
            }
        }


        /// <summary>
        /// Returns the same read-only wrapper each time.
        /// </summary>
        public override IEnumerable<Element> InnerSelections
        {
            get
            {
                if (_innerSelectedElementsWrapper == null)
                    _innerSelectedElementsWrapper =
                        new ReadOnlyCollection<Element>(_innerSelectedElements);
                return _innerSelectedElementsWrapper;
            }
        }

        /// <summary>
        ///     当前组合元素的子元素中被选择的元素
        /// </summary>
        [Obsolete("请使用InnerSelections代替", true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Element InnerSelection => _innerSelectedElements.FirstOrDefault();

        /// <summary>
        /// Exposes the group's internal level storage, not the slide's.
        /// </summary>
        public ILevelManager LevelStorage => InternalLevelStorage;

        /// <summary>
        ///     组合元素内部操作的逻辑层级管理者
        /// </summary>
        private ILevelStorage InternalLevelStorage => _internalLevelStorage;

        /// <summary>
        /// Clears the inner-selected flag on every child.
        /// </summary>
        public override void RemoveInnerSelectionBoxes()
        {
            foreach (var innerElement in _actualInternalElements)
                innerElement.SetIsGroupInnerSelected(false);
        }

        /// <summary>
        ///     获得关联到指定元素的选择框操作器。
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public ISelectionOperator GetSelectionOperator(Element element)
        {
            // Null when the element has no box or its box is not an ISelectionOperator.
            return _innerSelectedElementsInfo.Get<ISelectionBox>(element) as
                ISelectionOperator;
        }

        /// <summary>
        /// Inner-selected true builds or reuses the child's box; false tears it down.
        /// </summary>
        protected override void OnIsGroupInnerSelectedChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            var element = (Element)sender;
            if ((bool)e.NewValue)
                InnerElementSelect(element);
            else
                InnerElementUnselect(element);
        }


        /// <summary>
        /// Adding an element twice is avoided; an existing box is reused, otherwise the generator
        /// makes one.
        /// </summary>
        private void InnerElementSelect(Element element)
        {
            if (_innerSelectedElements.Contains(element) == false)
                _innerSelectedElements.Add(element);

            var selectionBox = _innerSelectedElementsInfo.Get<ISelectionBox>(element);
            selectionBox ??= SelectionBoxGenerator.GenerateSelectionBox(element);
            _innerSelectedElementsInfo.Set(element, selectionBox);

            UpdateInnerSelectionBox(element);

            // If the slide has no attached selection box layer, the box is kept but not added to a
            // layer.
            var layer = CurrentSlide.GetAttachedSelectionBoxLayer();
            layer?.OuterVisuals.Add((Visual)selectionBox);

            (element as ISelectionSensitive)?.Selected();
        }

        /// <summary>
        /// Rebuilds the child's TransformGroup and puts it back on the box: the old group is
        /// removed from the render transform, emptied, refilled and appended again.
        /// </summary>
        private void UpdateInnerSelectionBox(Element element)
        {
            var selectionBox = _innerSelectedElementsInfo.Get<ISelectionBox>(element);

            // Each box holds exactly one element.
            selectionBox.SelectedElements = new List<Element> { element };

            if ((selectionBox is UIElement uiElement))
            {
                var transformGroup =
                    ResetTransformGroup(_innerSelectedElementsInfo.Get<TransformGroup>(element));
                ResetSelectionBoxTransform(uiElement, transformGroup);
                FillTransformGroup(transformGroup, element, uiElement.RenderTransformOrigin);
                ApplyTransformToSelectionBox(uiElement, transformGroup);
                _innerSelectedElementsInfo.Set(element, transformGroup);
            }
        }

        /// <summary>
        /// Only a TransformGroup render transform that contains this exact instance is changed.
        /// </summary>
        private void ResetSelectionBoxTransform(UIElement selectionBox, TransformGroup transformGroup)
        {
            if (selectionBox == null)
                throw new ArgumentNullException(nameof(selectionBox));

            if (selectionBox.RenderTransform is TransformGroup tg)
                if (tg.Children.Contains(transformGroup))
                    tg.Children.Remove(transformGroup);
        }

        /// <summary>
        /// Translates by the group Location, then rotates by the group Rotation about the group's
        /// bounds center minus the box origin offset. Example: origin (0.5, 0.5) on a child 40x20
        /// gives (20, 10); with a center of (200, 150), the rotation center is (180, 140).
        /// </summary>
        private void FillTransformGroup(TransformGroup transformGroup, Element element, Point transformOrigin)
        {
            if (transformGroup == null)
                throw new ArgumentNullException(nameof(transformGroup));

            var originPoint = new Point(transformOrigin.X * element.ActualWidth,
                transformOrigin.Y * element.ActualHeight);
            transformGroup.Children.Add(new TranslateTransform(Location.X, Location.Y));
            transformGroup.Children.Add(new RotateTransform(Rotation, Bounds.Center().X - originPoint.X,
                Bounds.Center().Y - originPoint.Y));
        }

        /// <summary>
        /// The same instance is kept and emptied, so ResetSelectionBoxTransform can find it by
        /// reference next time.
        /// </summary>
        private TransformGroup ResetTransformGroup(TransformGroup transformGroup)
        {
            if (transformGroup == null)
                transformGroup = new TransformGroup();
            else
                transformGroup.Children.Clear();

            return transformGroup;
        }

        /// <summary>
        /// An existing TransformGroup gets ours appended; any other render transform is wrapped
        /// with ours into a new group.
        /// </summary>
        private void ApplyTransformToSelectionBox(UIElement selectionBox, Transform transform)
        {
            if (selectionBox.RenderTransform is TransformGroup transformGroup)
            {
                transformGroup.Children.Add(transform);
                return;
            }

            transformGroup = new TransformGroup();
            transformGroup.Children.Add(selectionBox.RenderTransform);
            transformGroup.Children.Add(transform);
            selectionBox.RenderTransform = transformGroup;
        }

        /// <summary>
        /// Reverses InnerElementSelect; when no box is registered, only the list entry is removed.
        /// </summary>
        private void InnerElementUnselect(Element element)
        {
            if (_innerSelectedElements.Contains(element))
                _innerSelectedElements.Remove(element);

            var selectionBox = _innerSelectedElementsInfo.Get<ISelectionBox>(element);
            if (selectionBox == null)
                return;
            var selectionBoxUI = selectionBox as UIElement;
            ResetSelectionBoxTransform(selectionBoxUI, _innerSelectedElementsInfo.Get<TransformGroup>(element));

            _innerSelectedElementsInfo.Remove<ISelectionBox>(element);
            _innerSelectedElementsInfo.Remove<TransformGroup>(element);


            var layer = CurrentSlide.GetAttachedSelectionBoxLayer();
            layer?.OuterVisuals.Remove((Visual)selectionBox);
            // The layer is detached from the slide once it holds no boxes.
            CurrentSlide.DetachSelectionBoxLayerWhenEmpty();
            (element as ISelectionSensitive)?.Unselected();
        }


        /// <summary>
        ///     删除当前组合内部指定的元素。
        /// </summary>
        /// <returns>
        ///     <para>删除后的组合内部元素集合。</para>
        ///     <para>如果删除的是组合中的最后一个元素，那么返回最后一个剩余的元素，并且将自身从组合容器中移除。</para>
        ///     <para>如果是组合中的最后一个元素被删除且组合元素是一个子元素，也就是嵌套组合。</para>
        /// </returns>
        public Element DeleteSelectedElements()
        {
            // Deletes the current inner selection; see DeleteElements for the return cases.
            return DeleteElements(_innerSelectedElements);
        }


        /// <summary>
        /// Maps each id in the snapshot tree to its element and the group that directly holds it;
        /// the top group has no parent. Repeated ids make Dictionary.Add throw.
        /// </summary>
        private void OriginalElementsToElementNode(GroupElement groupElement, GroupElement parentElement,
            Dictionary<string, ElementTreeNode> dic)
        {
            dic.Add(groupElement.Id, new ElementTreeNode
            {
                Element = groupElement,
                ParentElement = parentElement
            });
            foreach (var element in groupElement._snapshotOriginalElements)
                if (element is GroupElement childGroupElement)
                {
                    OriginalElementsToElementNode(childGroupElement, groupElement, dic);
                }
                else
                {
                    dic.Add(element.Id, new ElementTreeNode
                    {
                        Element = element,
                        ParentElement = groupElement
                    });
                }
        }

        /// <summary>
        /// One entry in the id map: an element and the group that holds it in the snapshot tree.
        /// </summary>
        private class ElementTreeNode
        {
            private Element _element;

            private GroupElement _parentElement;

            public Element Element
            {
                get => _element;
                set => _element = value;
            }

            public GroupElement ParentElement
            {
                get => _parentElement;
                set => _parentElement = value;
            }
        }

        /// <summary>
        /// Removes the element from its parent's snapshot. A nested parent left with one or no
        /// originals is removed from its own parent, and its remaining originals move up. Example:
        /// top [A, G2[B, C]], deleting B gives top [A, C].
        /// </summary>
        private void LogicRemoveOriginalElement(Dictionary<string, ElementTreeNode> dic,
            Element element)
        {
            var tree = dic[element.Id];
            var parentElement = tree.ParentElement;
            parentElement._snapshotOriginalElements.Remove(element);
            // 这样类似链表，确保顶层删除了就不用去删除原始元素中的以删除的元素了
            if (parentElement._snapshotOriginalElements.Count <= 1)
            {
                var parentTree = dic[parentElement.Id];
                // 非顶级组合
                if (parentTree.ParentElement != null)
                {
                    // 将parentElement从上一层的父节点中移除
                    parentTree.ParentElement._snapshotOriginalElements.Remove(parentElement);
                    foreach (var innerChuldTree in parentElement._snapshotOriginalElements)
                    {
                        dic[innerChuldTree.Id].ParentElement = parentTree.ParentElement;
                        parentTree.ParentElement._snapshotOriginalElements.Add(innerChuldTree);
                    }
                }
            }

            // The deleted element's node no longer points at a parent.
            tree.ParentElement = null;
        }


        /// <summary>
        /// Removes the given children and returns this group, the single leftover element, or null
        /// when nothing is left.
        /// </summary>
        internal Element DeleteElements(IEnumerable<Element> deleteElements)
        {
            using (_innerElementOperator.BeginUpdate())
            {
                // Nothing to delete returns the group unchanged.
                if (!deleteElements.Any())
                    return this;

                var deleteElementsCollection = deleteElements.ToList();

                // Taken before any removal; used to place a single leftover element.
                var groupRectCenter = Bounds.Center();
                var dic = new Dictionary<string, ElementTreeNode>();
                OriginalElementsToElementNode(this, null, dic);
                // 要精准确定所有原始元素的关系（每一个原始元素与最原始的组合元素的关系）
                // 需要维护的数据是：子父组合之间的关系；各层元素的类型，只需要维护到组合元素一层，不需要维护组合元素自身是否在某个组合内部的问题
                // 核心关系是：每个原始元素都不包含顶级原始元素（除了基础元素），也不包含自身
                // 此整理过程需要修改_snapshotOriginalElements中的元素的关系，从而确保最终得到的树节点是没有问题的
                foreach (var element in deleteElementsCollection)
                {
                    // Each element is checked inside the loop, so elements before an element that
                    // is not inside a group have already been removed from the tree when the
                    // exception is thrown.
                    if (!element.IsGroupInnerElement())
                        throw new NotSupportedException("需要删除的元素不在组合内部");
                    LogicRemoveOriginalElement(dic, element);
                }

                // Visual removal from the canvas and the actual list, after the tree update.
                deleteElementsCollection.ForEach(Remove);
                // 如果_snapshotOriginalElements只剩一个元素，需要将该元素赋予当前设定的Rect（设定的实际测量大小不变，位置不变）
                // 如果剩余的这个元素是一个子组合，需要解散该子组合
                if (_snapshotOriginalElements.Count <= 1)
                {
                    // Exactly one original remains.
                    if (_snapshotOriginalElements.Count == 1)
                    {
                        var onlyElement = _snapshotOriginalElements.First();
                        // 如果只剩最后一个元素，且是组合，需要考虑到解散组合的内部其他元素需要补充
                        if (onlyElement is GroupElement outterOnlyElement)
                        {
                            // A leftover nested group is dissolved into this group's originals,
                            // and this group survives.
                            _snapshotOriginalElements.AddRange(outterOnlyElement._snapshotOriginalElements);
                            _snapshotOriginalElements.Remove(outterOnlyElement);
                            AdjustActualBounds();
                            return this;
                        }
                        else
                        {
                            // 当前元素是需要讲自身调整到正确的旋转位置上去的
                            var srcRect = onlyElement.Bounds;
                            // 这里无需判断自身是否有其他角度，是因为这是组合内部，内部元素无法设定上层组合的角度，因此可以安全的设定角度
                            var center = TranslateElementBounds(srcRect, this, CurrentSlide).RotateAt(Rotation, groupRectCenter).Center();
                            Remove(onlyElement);
                            _snapshotOriginalElements.Remove(onlyElement);
                            // The group's rotation moves into the element, which keeps its size
                            // and is re-centered; the caller gets the element in place of the
                            // group.
                            onlyElement.Rotation += Rotation;
                            onlyElement.Bounds = new Rect(center.X - srcRect.Width / 2, center.Y - srcRect.Height / 2,
                                srcRect.Width, srcRect.Height);
                            return onlyElement;
                        }
                    }


                    // No originals left returns null.
                    return null;
                }

                // Two or more originals remain: the frame is re-fitted and the group returned.
                AdjustActualBounds();
                return this;
            }
        }

        /// <summary>
        /// The element must be a child of this group. An invalid or non-positive outline is
        /// replaced by a 2x2 rect at the origin. On a loaded slide the visual tree does the
        /// mapping; otherwise the rect is offset by the group's Bounds position.
        /// </summary>
        private Rect TranslateInnerElementBoundsToSlide(Element innerElement)
        {
            // 前提，innerElement一定是当前组合的子元素
            var srcRect = innerElement.Outline.GetExternalBounds();
            if (!DataValidator.IsRectValid(srcRect) || srcRect.Width <= 0 || srcRect.Height <= 0)
                srcRect = new Rect(0, 0, 2, 2);
            if (this.CurrentSlide.IsLoaded)
                return TranslateElementBounds(srcRect, this, this.CurrentSlide);
            var rootBounds = Bounds;
            srcRect.Offset(rootBounds.X, rootBounds.Y);
            return srcRect;
        }

        /// <summary>
        /// Maps the four corners through the visual tree, render transforms included, and returns
        /// their hull. Example: a 100x50 rect under a 90-degree rotation gives a 50x100 hull.
        /// </summary>
        private Rect TranslateElementBounds(Rect bounds, UIElement element, UIElement targetElement)
        {
            if (targetElement == null)
                throw new ArgumentNullException(nameof(targetElement));

            var outRect = Rect.Empty;

            var point01 = element.TranslatePoint(bounds.TopLeft, targetElement);
            var point02 = element.TranslatePoint(bounds.TopRight, targetElement);
            var point03 = element.TranslatePoint(bounds.BottomLeft, targetElement);
            var point04 = element.TranslatePoint(bounds.BottomRight, targetElement);


            outRect.Union(point01);
            outRect.Union(point02);
            outRect.Union(point03);
            outRect.Union(point04);
            return outRect;
        }

        /// <summary>
        /// Padding between the group frame and its inner selection boxes.
        /// </summary>
        public Thickness GetSelectionPadding()
        {
            return Padding;
        }


        /// <summary>
        /// Same as RemoveInnerSelectionBoxes.
        /// </summary>
        [Obsolete("请使用RemoveInnerSelectionBoxs代替", false)]
        public override void RemoveInnerSelectionBox()
        {
            RemoveInnerSelectionBoxes();
        }

        /// <summary>
        /// Sorts a copy by level, so the snapshot order itself is unchanged.
        /// </summary>
        private List<Element> GetSortedOriginalElements()
        {
            // 这里对还原了状态的_snapshotOriginalElements进行排序
            // 由于修改了具体的子元素，可能会引起层级的排序出现问题
            var sortedElements = _snapshotOriginalElements.ToList();
            var comparer = new GroupElementOriginalElementsComparer(this);
            sortedElements.Sort(comparer);

            return sortedElements;
        }

        /// <summary>
        /// Enumerates the top-level snapshot originals, with nested groups as single items.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Enumerates the snapshot list, not the flattened actual list.
        /// </summary>
        private IEnumerator<Element> GetEnumerator()
        {
            return _snapshotOriginalElements.GetEnumerator();
        }

        /// <summary>
        /// Compares originals by the group's internal level storage.
        /// </summary>
        private class GroupElementOriginalElementsComparer : Comparer<Element>
        {
            private readonly ILevelContainer _groupElement;

            public GroupElementOriginalElementsComparer(ILevelContainer groupElement)
            {
                _groupElement = groupElement;
            }

            /// <summary>
            /// A nested group is compared through its first leaf element.
            /// </summary>
            public override int Compare(Element x, Element y)
            {
                x = GetElement(x);
                y = GetElement(y);

                return ((IComparer<ILevelElement>)_groupElement.LevelStorage).Compare(x, y);
            }

            /// <summary>
            /// Follows the first original down until it reaches a leaf; a nested group with no
            /// originals makes First throw.
            /// </summary>
            private Element GetElement(Element element)
            {
                while (element is GroupElement groupElement) element = groupElement._snapshotOriginalElements.First();

                return element;
            }
        }

        /// <summary>
        /// Undo and redo state for grouping and ungrouping: the group instance plus the ids of the
        /// ungrouped elements, looked up on the slide again each time.
        /// </summary>
        private abstract class GroupOperationResult : ElementGroupingResult
        {
            private List<string> _ungroupElementIdList;

            private readonly GroupElement _groupElement;

            /// <summary>
            /// Leaves the id list null; for a grouping result, Undo must run before Redo so Ungroup
            /// can fill it.
            /// </summary>
            protected GroupOperationResult(Slide slide, GroupElement groupElement) : base(slide)
            {
                _groupElement = groupElement;
            }

            /// <summary>
            /// Stores only the ids, not the element objects.
            /// </summary>
            protected GroupOperationResult(Slide slide, GroupElement groupElement,
                IEnumerable<Element> ungroupElementIdList) : base(slide)
            {
                _groupElement = groupElement;
                _ungroupElementIdList = ungroupElementIdList.Select(e => e.Id).ToList();
            }

            private GroupElement GroupElement => _groupElement;

            /// <summary>
            /// Finds the slide elements with the stored ids, regroups this same instance, adds it
            /// to the slide, selects it when the slide is loaded, and then drops the ids.
            /// </summary>
            protected void Group(Slide slide)
            {
                var elements = slide.Elements.Where(temp => _ungroupElementIdList.Contains(temp.Id)).ToList();
                GroupElement.Group(elements);
                slide.Add(GroupElement);
                if (slide.IsLoaded)
                    slide.AppendSelect(new Element[] { GroupElement });

                _ungroupElementIdList.Clear();
                _ungroupElementIdList = null;
            }

            /// <summary>
            /// Ungroups without new levels and stores the ids of the returned originals for the
            /// next regroup.
            /// </summary>
            protected void Ungroup(Slide slide)
            {
                var elements = GroupElement.UngroupInternal(false);
                _ungroupElementIdList = elements.Select(e => e.Id).ToList();
                if (slide.IsLoaded)
                    SlideSelectionExtensions.Select(slide, elements);
            }
        }

        /// <summary>
        /// Undo of a grouping ungroups and Redo groups again.
        /// </summary>
        private class GroupResult : GroupOperationResult
        {
            public GroupResult(Slide slide, GroupElement groupElement) : base(slide, groupElement)
            {
            }

            public override void Undo(ElementGroupOperation elementGroupOperation)
            {
                Ungroup(elementGroupOperation.GetSlide());
            }

            public override void Redo(ElementGroupOperation elementGroupOperation)
            {
                Group(elementGroupOperation.GetSlide());
            }
        }

        /// <summary>
        /// Undo of an ungrouping groups again from the stored ids and Redo ungroups.
        /// </summary>
        private class UnGroupResult : GroupOperationResult
        {
            public UnGroupResult(Slide slide, GroupElement groupElement, IList<Element> ungroupElementIdList)
                : base(slide, groupElement, ungroupElementIdList)
            {
            }

            public override void Undo(ElementGroupOperation elementGroupOperation)
            {
                Group(elementGroupOperation.GetSlide());
            }

            public override void Redo(ElementGroupOperation elementGroupOperation)
            {
                Ungroup(elementGroupOperation.GetSlide());
            }
        }

        #region Group专用代码

        /// <summary>
        /// 专门用于Group的类，可以避免出现真正Resize的时候误触发事件，内部通过使用using操作符处理
        /// </summary>
        private class InnerElementOperator : IDisposable
        {
            /// <summary>
            /// Depth of open update scopes across all groups.
            /// </summary>
            private int _operateCount = 0;

            /// <summary>
            /// Returns the shared instance, so a using block decrements the count on Dispose.
            /// Example: SetSaveInfo opens 1, Group inside opens 2, closing returns to 1 and then 0.
            /// </summary>
            public InnerElementOperator BeginUpdate()
            {
                _operateCount++;
                return this;
            }

            /// <summary>
            /// True only when no scope is open.
            /// </summary>
            public bool CanUpdate
            {
                get
                {
                    if (_operateCount == 0)
                        return true;
                    return false;
                }
            }

            /// <summary>
            /// Sets the depth back to zero no matter how many scopes are open.
            /// </summary>
            public void Reset() => _operateCount = 0;

            /// <summary>
            /// Ends one scope.
            /// </summary>
            public void Dispose() => _operateCount--;
        }

        #endregion

        /// <summary>
        /// Writes the originals into the save tree. At the top level, leaf infos keep their canvas
        /// positions and a nested group stores its hull in canvas coordinates. Deeper levels store
        /// positions relative to the enclosing nested group. Example: a nested hull at (30, 40)
        /// with a child at (35, 50) saves the child as (5, 10).
        /// </summary>
        private void GroupElement_ElementSaveInfos(List<Element> originalElements,
            IEnumerable<ElementSaveInfo> innerElementSaveInfos,
            GroupSaveInfo groupSaveInfo,
            Point parentLocation,
            bool isSelfGroupElement = true)
        {
            foreach (var element in originalElements)
            {
                if (element is GroupElement nextlevelGroupElement)
                {
                    var nextlevelGroupSaveInfo = new GroupSaveInfo { Elements = new List<ElementSaveInfo>() };
                    nextlevelGroupSaveInfo.Id = nextlevelGroupElement.Id;
                    var bounds = ConvertToRelativeBounds(nextlevelGroupElement._snapshotOriginalElements, parentLocation, isSelfGroupElement);
                    nextlevelGroupSaveInfo.X = bounds.X;
                    nextlevelGroupSaveInfo.Y = bounds.Y;
                    nextlevelGroupSaveInfo.Height = bounds.Height;
                    nextlevelGroupSaveInfo.Width = bounds.Width;

                    groupSaveInfo.Elements.Add(nextlevelGroupSaveInfo);
                    // The first nesting level uses the nested group's own position; deeper levels
                    // add it to the parent position, so the location builds up along the path.
                    var newParentLocaation = isSelfGroupElement ? new Point(nextlevelGroupSaveInfo.X, nextlevelGroupSaveInfo.Y) : new Point(parentLocation.X + nextlevelGroupSaveInfo.X, parentLocation.Y + nextlevelGroupSaveInfo.Y);
                    GroupElement_ElementSaveInfos(nextlevelGroupElement._snapshotOriginalElements, innerElementSaveInfos, nextlevelGroupSaveInfo, newParentLocaation, false);
                }
                else
                {
                    // The matching info must exist, otherwise First throws; the info object is
                    // changed in place.
                    var originalElementSaveInfo = innerElementSaveInfos.First(e => element.Id == e.Id);

                    // 这里不是相对位置的判定了，根本没有相对位置
                    if (!isSelfGroupElement)
                    {
                        originalElementSaveInfo.X = originalElementSaveInfo.X - parentLocation.X;
                        originalElementSaveInfo.Y = originalElementSaveInfo.Y - parentLocation.Y;
                    }

                    groupSaveInfo.Elements.Add(originalElementSaveInfo);
                }
            }
        }

        /// <summary>
        /// Hull of the rotated outline bounds of all leaves, offset by the parent position below
        /// the top level. With no leaves, Min throws.
        /// </summary>
        private Rect ConvertToRelativeBounds(IEnumerable<Element> elements, Point parentLocation, bool isSelfGroupElement = true)
        {
            var surpportedElementList = new List<Element>();
            GetAtomicElements(elements, surpportedElementList);
            var left = surpportedElementList.Min(e => e.Outline.ToBoundsRotation().Item1.Left);
            var right = surpportedElementList.Max(e => e.Outline.ToBoundsRotation().Item1.Right);
            var top = surpportedElementList.Min(e => e.Outline.ToBoundsRotation().Item1.Top);
            var bottom = surpportedElementList.Max(e => e.Outline.ToBoundsRotation().Item1.Bottom);
            var res = new Rect(new Point(left, top), new Point(right, bottom));
            if (!isSelfGroupElement)
                res.Offset(-parentLocation.X, -parentLocation.Y);
            return res;
        }

        /// <summary>
        /// Rebuilds positions from the save tree by adding each group's offset along the path; this
        /// reverses GroupElement_ElementSaveInfos. Example: (0, 0) + (30, 40) + (5, 10) gives (35,
        /// 50). A repeated id makes Add throw; null entries throw only in debug builds.
        /// </summary>
        internal static void GetPointDictionary(IEnumerable<ElementSaveInfo> elementSaveInfos, Dictionary<string, Point> points, Point parentLocation = default)
        {
            foreach (var elementSaveInfo in elementSaveInfos)
            {
                if (elementSaveInfo is null)
                {
                    if (DebuggingProperties.IsDebug) // 崩溃，仅调试模式
                        throw new ArgumentNullException(nameof(elementSaveInfo), $"此异常仅 Debug 下抛出");
                }
                else if (elementSaveInfo is GroupSaveInfo groupSaveInfo)
                {
                    var childGroupParentLocation = new Point(parentLocation.X + groupSaveInfo.X, parentLocation.Y + groupSaveInfo.Y);
                    points.Add(groupSaveInfo.Id, childGroupParentLocation);
                    GetPointDictionary(groupSaveInfo.Elements, points, childGroupParentLocation);
                }
                else
                {
                    points.Add(elementSaveInfo.Id, new Point(elementSaveInfo.X + parentLocation.X, elementSaveInfo.Y + parentLocation.Y));
                }

            }
        }

        #region Group

        /// <summary>
        /// Moves the group to the top-left of the elements' outline union, then sets Bounds from
        /// GetSelfBounds through the override.
        /// </summary>
        private void GroupOnce(List<Element> elements)
        {
            var groupRect = elements.GetOutlineExternalBounds();
            var location = groupRect.Location;
            Location = location;
            Bounds = GetSelfBounds();
        }

        /// <summary>
        /// Removes each element from its parent, recursing into nested groups.
        /// </summary>
        private void RemoveElementFromParentr(List<Element> elements)
        {
            foreach (var element in elements)
                RemoveFromParent(element);
        }

        /// <summary>
        /// Empties the canvas, then flags each element as inner, shifts it into group coordinates
        /// unless restoring, and adds it to the canvas and the level storage.
        /// </summary>
        private void AddElementsToInternalContainerOnce(List<Element> elements)
        {
            RemoveAllFromInternalContainer();
            elements.ForEach(e =>
            {
                e.SetIsGroupInnerElement(true);
                //这里要确保position的转化先于添加进入组合
                if (!_isInitializing)
                    CoordinateFromSlideToGroupElement(e);
                AddToInternalContainer(e);
            });
        }

        #endregion
    }
}
