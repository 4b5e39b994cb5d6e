using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Documents;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    ///     简单地记录白板发出的事件。使用侦听器捕获事件，以避免白板的逻辑错误。
    /// </summary>
    public abstract class BoardService : IBoardService, IElementsService, IElementsEventSource, ISlideService, ISlideEventSource, INotifyPropertyChanged
    {
        private Board _board;

        /// <summary>
        ///     构造唯一的<see cref="BoardService"/>。
        /// </summary>
        protected BoardService()
        {
            // Every instance registers itself with the manager as soon as it is constructed. The
            // static GetBoardService(Board) later looks the service up there, so this line must
            // stay in the base constructor for subclasses to be found.
            BoardServiceManager.AddBoardService(this);
        }

        /// <summary>
        ///     关联的<see cref="Framework.Board"/>。
        /// </summary>
        public virtual Board Board
        {
            get => _board;
            set
            {
                // A null assignment is ignored, so once set the board can never be cleared.
                // Because of that, AssociatedBoardChanged is never raised with a null board.
                if (value == null) return;
                _board = value;
                // Raised on every non-null set, even when the same board is assigned again, so
                // listeners must be able to take a repeated notice.
                OnAssociatedBoardChanged();
            }
        }

        /// <summary>
        ///     白板设置业务。
        /// </summary>
        public BoardSettingsProvider BoardSettings => Board.BoardSettings;

        /// <summary>
        ///     当前模式。
        /// </summary>
        public Mode CurrentMode
        {
            // Reads and writes go straight to the board. Before a board is assigned, Board is null
            // and this throws.
            get => Board.Mode;
            set => Board.Mode = value;
        }

        /// <summary>
        ///     当前页幻灯片，可以向其中或从中添加是元素。
        /// </summary>
        public Slide CurrentSlide => Board.CurrentSlide;

        /// <summary>
        ///     页面集合。
        /// </summary>
        public SlideCollection Slides => Board.Slides;

        /// <summary>
        ///     幻灯片数量。
        /// </summary>
        public int SlideCount => Board.Slides.Count;

        /// <summary>
        /// 当前幻灯片的下标，从 0 开始。
        /// </summary>
        public int CurrentSlideIndex => Board.Slides.CurrentIndex;

        /// <summary>
        ///     撤销/重做业务逻辑。
        /// </summary>
        public IUndoRedoProvider UndoRedo
        {
            // The provider lives on the board, so assigning a new board also swaps the undo/redo
            // provider seen here.
            get => Board.UndoRedoProvider;
            set => Board.UndoRedoProvider = value;
        }

        /// <summary>
        ///     返回资源路径。
        /// </summary>
        public string AddResource(String resourcePath)
        {
            // The path is returned unchanged. Nothing is copied or registered here.
            return resourcePath;
        }

        /// <inheritdoc cref="Framework.Board.SortSlides(System.Collections.Generic.IList{int})" />
        public void SortSlides(IList<int> sortList)
        {
            Board.SortSlides(sortList);
        }

        /// <summary>
        ///     批量地插入幻灯片。
        /// </summary>
        /// <param name="slides">插入的幻灯片列表</param>
        public void InsertSlides(List<Slide> slides)
        {
            // Appends after the last slide. The start index is the slide count taken before the
            // insert.
            InsertSlides(slides, SlideCount);
        }

        /// <summary>
        ///     从给定位置开始批量地插入幻灯片。
        /// </summary>
        /// <param name="slides">幻灯片列表</param>
        /// <param name="startIndex">起始位置</param>
        public void InsertSlides(List<Slide> slides, int startIndex)
        {
            // Builds consecutive target positions from startIndex. For example, 3 slides with
            // startIndex 5 give indexes 5, 6 and 7, so slides[i] goes to indexes[i].
            var indexes = new List<int>(slides.Count);

            // With an empty list no indexes are produced, and an empty pair of lists is passed on.
            for (var i = 0; i < slides.Count; i++)
            {
                indexes.Add(startIndex + i);
            }

            // Both lists always have the same length here, so the length mismatch in the overload
            // below cannot arise from this path.
            InsertSlides(slides, indexes);
        }

        /// <summary>
        /// 插入指定位置的幻灯片
        /// </summary>
        /// <param name="slides">幻灯片列表</param>
        /// <param name="indexes">位置列表，<paramref name="slides" />[i] 与 <paramref name="indexes" />[i] 对应；两个参数的元素数必须相同</param>
        /// <exception cref="NotSupportedException">参数中列表的长度不一致</exception>
        public void InsertSlides(List<Slide> slides, List<int> indexes)
        {
            Board.InsertAt(slides, indexes);
        }

        /// <summary>
        ///     批量删除幻灯片。
        /// </summary>
        /// <param name="slides">所要删除的幻灯片列表</param>
        public void DeleteSlides(List<Slide> slides)
        {
            Board.Delete(slides);
        }

        /// <summary>
        ///     删除指定下标处的幻灯片，这些下标需是升序排列。
        /// </summary>
        /// <param name="indexes">所要删除的幻灯片的下标</param>
        /// <exception cref="NotSupportedException">参数中的列表不是按升序排列</exception>
        /// <exception cref="ArgumentOutOfRangeException">参数中包含越界的下标</exception>
        public void DeleteSlidesAt(List<int> indexes)
        {
            Board.DeleteAt(indexes);
        }

        /// <summary>
        ///     在当前位置插入幻灯片。
        /// </summary>
        /// <param name="slide">幻灯片</param>
        public void InsertSlide(Slide slide)
        {
            Board.Insert(slide);
        }

        /// <summary>
        ///     删除幻灯片。
        /// </summary>
        /// <param name="slide">要删除的幻灯片</param>
        public void DeleteSlide(Slide slide)
        {
            Board.Delete(slide);
        }

        /// <summary>
        ///     插入幻灯片到指定的位置。
        /// </summary>
        /// <param name="slide">幻灯片</param>
        /// <param name="index">位置</param>
        public void InsertSlide(Slide slide, int index)
        {
            Board.InsertAt(slide, index);
        }

        /// <summary>
        ///     前往下一页幻灯片。
        /// </summary>
        public void GoToNextSlide()
        {
            Board.GoToNextSlide();
        }

        /// <summary>
        ///     前往前一页幻灯片。
        /// </summary>
        public void GoToPreviousSlide()
        {
            Board.GoToPreviousSlide();
        }

        /// <summary>
        /// 前往指定下标的幻灯片。
        /// </summary>
        /// <param name="pageIndex">幻灯片的下标</param>
        public void GoToSlide(int pageIndex)
        {
            Board.GoTo(pageIndex);
        }

        /// <summary>
        /// 前往指定幻灯片。
        /// </summary>
        /// <param name="slide">指定的幻灯片，必须属于当前集合</param>
        public void GoToSlide(Slide slide)
        {
            Board.GoTo(slide);
        }

        /// <summary>
        /// 插入一张新的幻灯片，并前往该幻灯片。
        /// </summary>
        /// <param name="slide">幻灯片</param>
        public void InsertAndGoToNewSlide(Slide slide)
        {
            // Insert must run before navigation. GoToSlide requires the slide to belong to the
            // collection already.
            InsertSlide(slide);
            GoToSlide(slide);
        }

        /// <summary>
        /// 根据UID获取幻灯片。
        /// </summary>
        /// <param name="slideId">幻灯片UID</param>
        /// <returns>幻灯片，不存在则返回null</returns>
        public Slide GetSlideById(string slideId)
        {
            return Board.GetSlideById(slideId);
        }

        /// <summary>
        /// 根据下标获取幻灯片
        /// </summary>
        /// <param name="index">下标</param>
        /// <returns>下标处的幻灯片，<paramref name="index"/>越界时返回null</returns>
        public Slide GetSlideByIndex(int index)
        {
            // The range is checked here, so an index of -1 or one equal to SlideCount returns null
            // instead of reaching the board. For example, with 4 slides only indexes 0 to 3 are
            // passed on.
            if (index < 0 || index >= SlideCount) return null;

            return Board.GetSlide(index);
        }

        /// <summary>
        ///     添加元素。
        /// </summary>
        /// <param name="element">元素</param>
        public void AddElement(Element element)
        {
            // All element operations act on the slide that is current at call time. After a page
            // change they affect a different slide.
            CurrentSlide.Add(element);
        }

        /// <summary>
        /// 将一系列元素添加到当前幻灯片。
        /// </summary>
        /// <param name="elements">要添加的元素列表</param>
        public void AddElements(IEnumerable<Element> elements)
        {
            CurrentSlide.Add(elements);
        }

        /// <summary>
        ///     删除元素。
        /// </summary>
        /// <param name="element">要删除的元素</param>
        public void RemoveElement(Element element)
        {
            CurrentSlide.Remove(element);
        }

        /// <summary>
        /// 删除一系列元素。
        /// </summary>
        /// <param name="elements">要删除的元素集合</param>
        public void RemoveElements(IEnumerable<Element> elements)
        {
            CurrentSlide.Remove(elements);
        }

        /// <summary>
        /// 将一系列元素设置为被选中，由 <see cref="ElementSelector" /> 渲染选中框，并触发 <see cref="SelectionChanged" /> 事件。
        /// </summary>
        /// <param name="elements">被选中的元素</param>
        public void SelectElements(IEnumerable<Element> elements)
        {
            // Selection is kept per slide through these extensions. The service itself holds no
            // selection state.
            SlideSelectionExtensions.Select(CurrentSlide, elements);
        }

        /// <summary>
        /// 根据UID 查找元素，UID 由 <see cref="Element.Uid" /> 指定。
        /// </summary>
        /// <param name="id">查找的UID</param>
        /// <returns>符合UID的元素，如果没有找到，则为null</returns>
        [CanBeNull]
        public Element GetElementById(String id)
        {
            return CurrentSlide.GetElementById(id);
        }

        /// <summary>
        /// 将当前幻灯片中被选中的元素取消选中，<see cref="SelectedElements" />被清空，触发 <see cref="SelectionChanged" /> 事件。
        /// </summary>
        public void Unselect()
        {
            SlideSelectionExtensions.Unselect(CurrentSlide);
        }

        /// <summary>
        /// 检查当前幻灯片中是否包含针对的元素
        /// </summary>
        /// <param name="element">要查找的元素</param>
        /// <returns>如果找到，返回true，否则返回false</returns>
        public bool ContainsElement(Element element)
        {
            return CurrentSlide.Elements.Contains(element);
        }

        /// <summary>
        /// 获取所有被选中的元素。
        /// </summary>
        /// <returns>被选中的元素</returns>
        public Element[] GetSelectedElements()
        {
            // Copies the read-only selection into a new array, so callers may change the result
            // without touching the slide's selection.
            return SlideSelectionExtensions.GetSelectedElements(CurrentSlide).ToArray();
        }

        /// <summary>
        /// 获取只读的被选中的元素集合。如果需要其它操作，请使用 <see cref="GetSelectedElements" />。
        /// </summary>
        /// <returns>只读的被选中的元素集合</returns>
        public ReadOnlyCollection<Element> GetReadOnlySelectedElements()
        {
            // Returns the selection collection itself without copying. Use GetSelectedElements
            // when a snapshot is needed.
            return SlideSelectionExtensions.GetSelectedElements(CurrentSlide);
        }

        /// <summary>
        ///     获取附属于元素的白板服务。
        /// </summary>
        /// <param name="element">依赖对象</param>
        /// <returns>依赖对象，如果不存在，则返回 null</returns>
        /// <exception cref="ArgumentNullException">参数为 null</exception>
        [CanBeNull]
        public static BoardService GetBoardService([NotNull] DependencyObject element)
        {
            // Checked before the type switch, so a null argument throws instead of falling into
            // the default branch.
            if (element == null) throw new ArgumentNullException(nameof(element));
            switch (element)
            {
                // A board resolves directly. Any other object is first mapped to its slide, and an
                // object with no slide yields null rather than throwing.
                case Board board:
                    return GetBoardService(board);
                default:
                    var slide = Slide.GetSlide(element);
                    return slide == null ? null : GetBoardService(slide);
            }
        }

        /// <summary>
        ///     获取<see cref="BoardService"/>。
        /// </summary>
        /// <param name="board"><see cref="Board"/>对象</param>
        /// <returns><see cref="BoardService"/>，如果不存在，则返回 null</returns>
        /// <exception cref="ArgumentNullException">参数为 null</exception>
        [CanBeNull]
        public static BoardService GetBoardService([NotNull] Board board)
        {
            if (board == null) throw new ArgumentNullException(nameof(board));
            return BoardServiceManager.GetBoardService(board);
        }

        /// <summary>
        ///     获取附属于元素的白板服务。
        /// </summary>
        /// <param name="slide">附属的幻灯片</param>
        /// <returns>附属于元素的白板服务，如果不存在，则返回 null</returns>
        /// <exception cref="ArgumentNullException">参数为 null</exception>
        [CanBeNull]
        public static BoardService GetBoardService([NotNull] Slide slide)
        {
            if (slide == null) throw new ArgumentNullException(nameof(slide));
            // A slide whose parent is not a board, or which has no parent, has no service and
            // yields null.
            return slide.Parent is Board board
                ? GetBoardService(board)
                : null;
        }

        #region PropertyChanged 事件

        /// <summary>
        ///     参看 <see cref="INotifyPropertyChanged.PropertyChanged"/>。
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <inheritdoc cref="PropertyChanged"/>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // An empty name is the default when no caller name is supplied. INotifyPropertyChanged
            // listeners treat an empty name as all properties changed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Board Event

        #region IElementsEvent

        /// <summary>
        /// 关联的 <see cref="Framework.Board"/> 改变时触发。
        /// </summary>
        public event EventHandler AssociatedBoardChanged;

        /// <summary>
        ///     触发 <see cref="AssociatedBoardChanged"/> 事件。
        /// </summary>
        protected virtual void OnAssociatedBoardChanged()
        {
            AssociatedBoardChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region ISlideEvent

        /// <summary>
        ///     插入幻灯片前触发。
        /// </summary>
        public event EventHandler<SlidesEventArgs> SlidesInserting;

        /// <summary>
        ///     插入幻灯片后触发。
        /// </summary>
        public event EventHandler<SlidesEventArgs> SlidesInserted;

        /// <summary>
        ///     组幻灯片被删除前触发。
        /// </summary>
        public event EventHandler<SlidesEventArgs> SlidesDeleting;

        /// <summary>
        ///     组幻灯片被删除后触发。
        /// </summary>
        public event EventHandler<SlidesEventArgs> SlidesDeleted;

        /// <summary>
        ///     自动切换或手动切换完成后触发。
        /// </summary>
        public event EventHandler<SlideChangeEventArgs> SlideChanged;

        /// <summary>
        ///     幻灯片加载前触发。
        /// </summary>
        public event EventHandler<SlideEventArgs> SlideLoading;

        /// <summary>
        ///     幻灯片加载完毕后触发。
        /// </summary>
        public event EventHandler<SlideEventArgs> SlideLoaded;

        /// <summary>
        ///     白板被清屏前触发。
        /// </summary>
        public event EventHandler<EventArgs> BoardClearing;

        /// <summary>
        ///     白板被清屏后触发。
        /// </summary>
        public event EventHandler<EventArgs> BoardCleared;

        /// <summary>
        ///     模式改变时触发。
        /// </summary>
        public event EventHandler<ModeChangeEventArgs> ModeChanged;

        /// <summary>
        ///     模式改变前触发。
        /// </summary>
        public event EventHandler<ModeChangeEventArgs> ModeChanging;

        #endregion

        #region ISlideCollectionEvent

        /// <summary>
        ///     即将切换当前幻灯片时触发。
        /// </summary>
        public event EventHandler<CurrentSlideChangeEventArgs> CurrentSlideChanging;

        /// <summary>
        ///     完成切换当前幻灯片时触发。
        /// </summary>
        public event EventHandler<CurrentSlideChangeEventArgs> CurrentSlideChanged;

        #endregion

        #region IElementEvent

        /// <summary>
        /// 添加元素后触发。
        /// </summary>
        public event EventHandler<ElementsEventArgs> ElementsAdded;

        /// <summary>
        /// 删除元素后触发。
        /// </summary>
        public event EventHandler<ElementsEventArgs> ElementsRemoved;

        /// <summary>
        /// 选中状态改变时触发。
        /// </summary>
        public event EventHandler<ElementsEventArgs> SelectionChanged;

        /// <summary>
        /// 任一属性改变时触发。
        /// </summary>
        public event EventHandler<ElementsChangedEventArgs> ElementsChanged;

        /// <summary>
        /// 任一内部选择发生改变时触发。
        /// </summary>
        public event EventHandler<ElementInnerSelectionChangedEventArgs> ElementInnerSelectionChanged;

        /// <summary>
        /// 编组前触发。
        /// </summary>
        public event ElementGroupChangedEventHandler ElementGrouping;

        /// <summary>
        /// 编组后触发。
        /// </summary>
        public event ElementGroupChangedEventHandler ElementGrouped;

        /// <summary>
        /// 解组前触发。
        /// </summary>
        public event ElementGroupChangedEventHandler ElementUngrouping;

        /// <summary>
        /// 解组后触发。
        /// </summary>
        public event ElementGroupChangedEventHandler ElementUngrouped;

        #endregion

        #region IUndoEvents

        /// <summary>
        /// 撤销重做可能性发生变化时触发。
        /// </summary>
        public event EventHandler UndoRedoEnableChanged;

        /// <summary>
        ///     触发 <see cref="UndoRedoEnableChanged"/> 事件。
        /// </summary>
        public void RaiseUndoRedoEnableChanged()
        {
            // Carries no data. Listeners must query UndoRedo themselves to learn the new state.
            UndoRedoEnableChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region 抛出方法

        /// <summary>
        ///     抛出 <see cref="ElementsAdded"/> 事件。
        /// </summary>
        /// <param name="e">参数</param>
        public void RaiseElementsAdded(ElementsEventArgs e)
        {
            Raise(ElementsAdded, e);
        }

        /// <summary>
        ///     抛出 <see cref="ElementsRemoved"/> 事件。
        /// </summary>
        /// <param name="e">参数</param>
        public void RaiseElementsRemoved(ElementsEventArgs e)
        {
            Raise(ElementsRemoved, e);
        }

        /// <summary>
        ///     抛出 <see cref="SelectionChanged"/> 事件。
        /// </summary>
        /// <param name="e">参数</param>
        public void RaiseSelectionChanged(ElementsEventArgs e)
        {
            Raise(SelectionChanged, e);
        }

        /// <summary>
        ///     抛出 <see cref="ElementInnerSelectionChanged"/> 事件。
        /// </summary>
        /// <param name="e">参数</param>
        public void RaiseInnerSelectionChanged(ElementInnerSelectionChangedEventArgs e)
        {
            Raise(ElementInnerSelectionChanged, e);
        }


        /// <summary>
        ///     抛出 <see cref="ElementsChanged"/> 事件。
        /// </summary>
        /// <param name="e">参数</param>
        public void RaiseElementsChanged(ElementsChangedEventArgs e)
        {
            Raise(ElementsChanged, e);
        }

        /// <summary>
        ///     抛出 <see cref="ElementGrouping"/> 事件。
        /// </summary>
        /// <param name="e">参数</param>
        public void RaiseElementGrouping(ElementGroupChangedEventArgs e)
        {
            // Grouping events use their own delegate type and do not go through the generic Raise
            // helper. They are invoked directly with the same null check.
            ElementGrouping?.Invoke(this, e);
        }

        /// <summary>
        ///     抛出 <see cref="ElementGrouped"/> 事件。
        /// </summary>
        /// <param name="e">参数</param>
        public void RaiseElementGrouped(ElementGroupChangedEventArgs e)
        {
            ElementGrouped?.Invoke(this, e);
        }

        /// <summary>
        ///     抛出 <see cref="ElementUngrouping"/> 事件。
        /// </summary>
        /// <param name="e">参数</param>
        public void RaiseElementUngrouping(ElementGroupChangedEventArgs e)
        {
            ElementUngrouping?.Invoke(this, e);
        }

        /// <summary>
        ///     抛出 <see cref="ElementUngrouped"/> 事件。
        /// </summary>
        /// <param name="e">参数</param>
        public void RaiseElementUngrouped(ElementGroupChangedEventArgs e)
        {
            ElementUngrouped?.Invoke(this, e);
        }

        /// <summary>
        ///     抛出 <see cref="CurrentSlideChanging"/> 事件。
        /// </summary>
        /// <param name="e">参数</param>
        public void RaiseCurrentSlideChanging(CurrentSlideChangeEventArgs e)
        {
            Raise(CurrentSlideChanging, e);
        }

        /// <summary>
        ///     抛出 <see cref="CurrentSlideChanged"/> 事件。
        /// </summary>
        /// <param name="e">参数</param>
        public void RaiseCurrentSlideChanged(CurrentSlideChangeEventArgs e)
        {
            Raise(CurrentSlideChanged, e);
        }

        /// <summary>
        ///     抛出 <see cref="SlidesInserting"/> 事件。
        /// </summary>
        /// <param name="e">参数</param>
        public void RaiseSlidesInserting(SlidesEventArgs e)
        {
            Raise(SlidesInserting, e);
        }

        /// <summary>
        ///     抛出 <see cref="SlidesInserted"/> 事件。
        /// </summary>
        /// <param name="e">参数</param>
        public void RaiseSlidesInserted(SlidesEventArgs e)
        {
            Raise(SlidesInserted, e);
        }

        /// <summary>
        ///     抛出 <see cref="SlidesDeleting"/> 事件。
        /// </summary>
        /// <param name="e">参数</param>
        public void RaiseSlidesDeleting(SlidesEventArgs e)
        {
            Raise(SlidesDeleting, e);
        }

        /// <summary>
        ///     抛出 <see cref="SlidesDeleted"/> 事件。
        /// </summary>
        /// <param name="e">参数</param>
        public void RaiseSlidesDeleted(SlidesEventArgs e)
        {
            Raise(SlidesDeleted, e);
        }

        /// <summary>
        ///     抛出 <see cref="SlideChanged"/> 事件。
        /// </summary>
        /// <param name="e">参数</param>
        public void RaiseSlideChanged(SlideChangeEventArgs e)
        {
            Raise(SlideChanged, e);
        }

        /// <summary>
        ///     抛出 <see cref="SlideLoading"/> 事件。
        /// </summary>
        /// <param name="e">参数</param>
        public void RaiseSlideLoading(SlideEventArgs e)
        {
            Raise(SlideLoading, e);
        }

        /// <summary>
        ///     抛出 <see cref="SlideLoaded"/> 事件。
        /// </summary>
        /// <param name="e">参数</param>
        public void RaiseSlideLoaded(SlideEventArgs e)
        {
            Raise(SlideLoaded, e);
        }

        /// <summary>
        ///     抛出 <see cref="BoardClearing"/> 事件。
        /// </summary>
        /// <param name="e">参数</param>
        public void RaiseBoardClearing(EventArgs e)
        {
            Raise(BoardClearing, e);
        }

        /// <summary>
        ///     抛出 <see cref="BoardCleared"/> 事件。
        /// </summary>
        /// <param name="e">参数</param>
        public void RaiseBoardCleared(EventArgs e)
        {
            Raise(BoardCleared, e);
        }

        /// <summary>
        ///     抛出 <see cref="ModeChanged"/> 事件。
        /// </summary>
        /// <param name="e">参数</param>
        public void RaiseBoardModeChanged(ModeChangeEventArgs e)
        {
            Raise(ModeChanged, e);
        }

        /// <summary>
        ///     抛出 <see cref="ModeChanging"/> 事件。
        /// </summary>
        /// <param name="e">参数</param>
        public void RaiseBoardModeChanging(ModeChangeEventArgs e)
        {
            Raise(ModeChanging, e);
        }

        /// <summary>
        /// Every event except the grouping ones is raised through this helper so they share one
        /// null check. The handler is taken as a parameter, so the null check and the call use the
        /// same delegate, even if a listener unsubscribes between them. A null handler raises
        /// nothing and throws nothing.
        /// </summary>
        private void Raise<T>(EventHandler<T> eventDelegate, T e) where T : EventArgs
        {
            eventDelegate?.Invoke(this, e);
        }

        #endregion

        #endregion
    }
}
