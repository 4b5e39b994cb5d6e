/*
 * A WPF control that holds one drawing page. Its elements live in an ElementCanvas, and helper
 * visuals that are not part of the drawing live in a separate utilities canvas. Adding or removing
 * elements gives each one a layer, then raises a routed collection event and SlideChanged, which
 * sets IsChanged. The selection is kept in a private list and handed to a shared ElementSelector.
 * Mouse input only reaches the selector through SelectDown, SelectMove and SelectUp. GetObjectData
 * and SetObjectData write and read the Id, size, elements, utilities, extensions and background
 * through SaveInfo. Empty makes a placeholder slide that SetObjectData fills in later.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sytazo.IO.Log;
using Sytazo.Paint.Selectors;
using Sytazo.Windows;
using Sytazo.Windows.Storage;


namespace Sytazo.Paint
{
  /// <summary>
  /// 画板幻灯片，包含了画板幻灯片的基础表面。
  /// </summary>
  [TemplatePart( Name = ContentHostName, Type = typeof( ContentPresenter ) ), DebuggerDisplay( "Id = {Id}" )]
  public class Slide : Control, ISavable, IExtensible<Slide>, ICustomAlignments, ICacheable
  {
    /// <summary>
    /// Set to true only around the Unselect call inside Select, so that Unselect does not raise its
    /// own SelectionChanged while Select is replacing the selection; Select raises a single event
    /// at its end instead.
    /// </summary>
    bool _isUnselectCalledBySelect;

    // 表示幻灯片发生改变时发生的路由事件。
    public static readonly RoutedEvent SlideChangedEvent = EventManager.RegisterRoutedEvent(
      "SlideChanged",
      RoutingStrategy.Bubble,
      typeof( EventHandler<SlideChangeRoutedEventArgs> ),
      typeof( Slide ) );


    // 表示幻灯片中添加元素时发生的路由事件。
    public static readonly RoutedEvent ElementsAddedEvent = EventManager.RegisterRoutedEvent(
      "ElementsAdded",
      RoutingStrategy.Bubble,
      typeof( RoutedCollectionChangedEventHandler<IElement> ),
      typeof( Slide ) );


    // 表示幻灯片中删除元素时发生的路由事件。
    public static readonly RoutedEvent ElementsRemovedEvent = EventManager.RegisterRoutedEvent(
      "ElementsRemoved",
      RoutingStrategy.Bubble,
      typeof( RoutedCollectionChangedEventHandler<IElement> ),
      typeof( Slide ) );


    // 表示操作源非添加和删除的造成元素改变的事件时发生的路由事件。
    public static readonly RoutedEvent ElementsChangedEvent = EventManager.RegisterRoutedEvent(
      "ElementsChanged",
      RoutingStrategy.Bubble,
      typeof( RoutedElementsChangedEventHandler ),
      typeof( Slide ) );


    // 表示幻灯片中的选择内容发生变动时发生的路由事件。
    public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
      "SelectionChanged",
      RoutingStrategy.Bubble,
      typeof( RoutedCollectionChangedEventHandler<IElement> ),
      typeof( Slide ) );

    //表示幻灯片中的选择内容组合
    public static readonly RoutedEvent ElementsGroupedEvent = EventManager.RegisterRoutedEvent(
      "ElementsGrouped",
      RoutingStrategy.Bubble,
      typeof( EventHandler<ElementsGroupRoutedEventArgs> ),
      typeof( ElementEvent ) );

    //表示幻灯片中的选择内容解除组合
    public static readonly RoutedEvent ElementsUngroupedEvent = EventManager.RegisterRoutedEvent(
      "ElementsUngrouped",
      RoutingStrategy.Bubble,
      typeof( EventHandler<ElementsGroupRoutedEventArgs> ),
      typeof( ElementEvent ) );


    /// <summary>
    /// Template part that receives the element canvas in OnApplyTemplate; without it in the
    /// template the canvas is never shown.
    /// </summary>
    const string ContentHostName = "PART_ContentHost";
    /// <summary>
    /// Template part that receives UtilitiesGrid in OnApplyTemplate.
    /// </summary>
    const string UtilitiesContentHostName = "PART_UtilitiesHost";

    /// <summary>
    /// Highest layer handed out so far. AddInternal increments it before assigning, so the first
    /// element on an empty slide gets layer 1. RemoveInternal recomputes it only when the removed
    /// element sat at or above it.
    /// </summary>
    int _elementsMaxLayer;
    /// <summary>
    /// The live selection. It is only cleared and refilled, never reassigned; callers get copies
    /// through GetSelectedElements.
    /// </summary>
    readonly List<IElement> _selectedElements;
    string _id;

    /// <summary>
    ///   创建空白幻灯片。
    /// </summary>
    /// <param name="id">绑定的 ID。</param>
    /// <returns>空白且标记为等待数据的幻灯片。</returns>
    public static Slide Empty( string id )
    {
      // Uses the private constructor so the caller's ID is kept; the slide stays marked as waiting
      // until SetObjectData clears the flag.
      return new Slide( id ) {IsWaitingForData = true};
    }

    /// <summary>
    ///   获取一个值，指示幻灯片是否正在等待数据的加载。
    ///   在加载幻灯片时，会首先加载一个空白且标记为等待数据的幻灯片，以避免加载时页面长时间不响应（例如：远程加载）。
    ///   幻灯片加载完毕后，将通过 SetObjectData 方法进行幻灯片数据的设置，并更新幻灯片的等待数据状态。
    /// </summary>
    public bool IsWaitingForData { get; private set; }

    #region 彩蛋

    /// <summary>
    /// Runs once per type: registers the default style key, hooks Background changes, and installs
    /// a class handler that turns element change events into slide change events.
    /// </summary>
    static Slide()
    {
      DefaultStyleKeyProperty.OverrideMetadata( typeof( Slide ), new FrameworkPropertyMetadata( typeof( Slide ) ) );

      // Keeps the Panel default background but adds a callback, so setting Background marks the
      // slide as changed and raises SlideChanged like any element edit.
      BackgroundProperty.OverrideMetadata( typeof( Slide ),
        new FrameworkPropertyMetadata( Panel.BackgroundProperty.DefaultMetadata.DefaultValue,
          FrameworkPropertyMetadataOptions.None,
          BackgroundPropertyChangedCallback ) );

      // A class handler runs on every Slide that an ElementsChanged event bubbles through, so any
      // element inside reporting a change also raises SlideChanged on its slide.
      EventManager.RegisterClassHandler( typeof( Slide ), ElementsChangedEvent, new RoutedElementsChangedEventHandler( Slide_ElementsChanged ) );
    }

    static void BackgroundPropertyChangedCallback( DependencyObject dependencyObject,
      DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs )
    {
      Slide slide = dependencyObject as Slide;

      if (slide != null)
      {
        // Passes BackgroundProperty instead of null so SlideChanged handlers can tell that a
        // property changed rather than the element set.
        slide.RaiseSlideChangedEvent( BackgroundProperty );
      }
    }

    #endregion

    /// <summary>
    ///   初始化新的幻灯片实例。
    /// </summary>
    public Slide()
      : this( Guid.NewGuid().ToString( "N" ) )
    {
      // The chained private constructor has already set the size; this constructor only adds the
      // explicit not-waiting state for slides created from scratch.
      IsWaitingForData = false;
      Width = 1920;
      Height = 1080;
    }

    /// <summary>
    ///   初始化新的幻灯片实例。
    /// </summary>
    /// <param name="id">该幻灯片的 ID。</param>
    Slide( string id )
    {
      // Goes through the Id setter, so a null or empty id throws ArgumentException before any
      // other field is set.
      Id = id;
      Width = 1920;
      Height = 1080;
      // The canvas and utilities panel exist from construction on, so elements can be added before
      // a template is applied; OnApplyTemplate only hosts them.
      Canvas = new ElementCanvas();
      UtilitiesGrid = new Canvas();
      _selectedElements = new List<IElement>();
      Extensions = new ExtensionCollection<Slide>( this );
    }

    /// <summary>
    ///   获取幻灯片的全局标识 ID。
    /// </summary>
    public string Id
    {
      get { return _id; }
      internal set
      {
        // Also guards Clone and SetObjectData, both of which assign Id after construction.
        if (string.IsNullOrEmpty( value ))
        {
          throw new ArgumentException( "非法 ID 值。" );
        }

        _id = value;
      }
    }

    /// <summary>
    ///   获取幻灯片所包含的元素集合。
    /// </summary>
    public IEnumerable<IElement> Elements
    {
      // A live view of the canvas collection, not a copy; the Remove overload for collections
      // snapshots it first, so Remove(Elements) is valid.
      get { return Canvas.ElementCollection; }
    }

    /// <summary>
    ///   获取幻灯片所包含的元素集合，并返回按层次从低到高的迭代器。
    /// </summary>
    /// <returns>幻灯片所包含的元素集合，并按层次从低到高排列。</returns>
    [SuppressMessage( "Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "表达方法语义" )]
    public IEnumerable<IElement> GetSortedElements()
    {
      return Elements.GetSortedElements();
    }

    /// <summary>
    ///   获取该幻灯片的一组工具元素。工具元素不可修改，不是实际绘制的一部分，不需要序列化等全幻灯片操作。
    /// </summary>
    public IEnumerable<UIElement> Utilities
    {
      // Casts each child of the utilities panel; these are kept out of Elements, selection and
      // layer numbering.
      get { return UtilitiesGrid.Children.Cast<UIElement>(); }
    }

    /// <summary>
    ///   获取或设置当前幻灯片是否发生修改。
    /// </summary>
    internal bool IsChanged { get; set; }

    /// <summary>
    ///   获取幻灯片画布。
    /// </summary>
    internal ElementCanvas Canvas { get; private set; }

    /// <summary>
    ///   获取用以存放工具元素的容器。
    ///   工具元素不可修改，不是实际绘制的一部分，不需要序列化等全幻灯片操作。
    /// </summary>
    internal Panel UtilitiesGrid { get; private set; }

    /// <summary>
    ///   获取或设置该 Slide 隶属于哪一个 Board。其它情况下(即一个 Slide 单独创建并监视)的情况为 null。
    /// </summary>
    internal Board ParentBoard { get; set; }

    /// <summary>
    ///   向幻灯片中添加一个元素画。
    /// </summary>
    /// <param name="element">元素。</param>
    public void Add( IElement element )
    {
      // AddInternal throws on null or on a duplicate id before anything is raised, so a failed add
      // leaves no events behind.
      AddInternal( element );
      RaiseEvent( new RoutedCollectionChangedEventArgs<IElement>( ElementsAddedEvent, new[] { element } ) );
      // A null property tells SlideChanged handlers that the element set changed rather than one
      // dependency property.
      RaiseSlideChangedEvent( null );
    }

    /// <summary>
    ///   向幻灯片中添加一组元素画。
    /// </summary>
    /// <param name="elements">要添加的元素集合。</param>
    public void Add( IEnumerable<IElement> elements )
    {
      // Materialises the input once, so a lazy sequence is enumerated only once and the event
      // reports exactly the elements that were added.
      var elementArray = elements as IElement[] ?? elements.ToArray();

      // Elements are added one by one; if a later one is a duplicate, the earlier ones stay on the
      // canvas and no events are raised. An empty input still raises both events.
      foreach (IElement element in elementArray)
      {
        AddInternal( element );
      }

      RaiseEvent( new RoutedCollectionChangedEventArgs<IElement>( ElementsAddedEvent, elementArray ) );
      RaiseSlideChangedEvent( null );
    }

    /// <summary>
    ///   获取一个值，示指幻灯片中是否包含指定元素。
    /// </summary>
    /// <param name="element">要判断的元素。</param>
    /// <returns>如果幻灯片中包含该元素，则为 true；否则为 false。</returns>
    public bool Contains( IElement element )
    {
      // Membership is tested with the collection's own Contains, while add, remove and select
      // checks use ContainsById.
      Ensure.ArgumentIsNotNull( () => element );

      return Canvas.ElementCollection.Contains( element );
    }

    /// <summary>
    ///   从幻灯片中删除一个元素。
    /// </summary>
    /// <param name="element">要删除的元素。</param>
    public void Remove( IElement element )
    {
      Ensure.ArgumentIsNotNull( () => element );

      // Protected elements are skipped silently: nothing is removed and no event is raised.
      if (ElementProperty.GetIsProtected( element ))
      {
        return;
      }

      // This overload calls the collection directly instead of RemoveInternal, so the layer
      // counter keeps its value and no containment check is made.
      Canvas.ElementCollection.Remove( element );
      RaiseEvent( new RoutedCollectionChangedEventArgs<IElement>( ElementsRemovedEvent, new[] { element } ) );
      RaiseSlideChangedEvent( null );
    }

    /// <summary>
    ///   从幻灯片中删除一组元素。
    /// </summary>
    /// <param name="elements">要删除的元素集合。</param>
    public void Remove( IEnumerable<IElement> elements )
    {
      Ensure.ArgumentIsNotNull( () => elements );

      // Snapshot taken before removing, which lets a caller pass the live Elements view without
      // changing it during the loop.
      var elementArray = elements as IElement[] ?? elements.ToArray();

      // An empty input returns before any event, so clearing an empty slide raises nothing.
      if (!elementArray.Any())
      {
        return;
      }

      // Protected flags are not consulted here; each element goes through RemoveInternal, which
      // throws for one that is not on the slide.
      foreach (var element in elementArray)
      {
        RemoveInternal( element );
      }

      RaiseEvent( new RoutedCollectionChangedEventArgs<IElement>( ElementsRemovedEvent, elementArray ) );
      RaiseSlideChangedEvent( null );
    }

    /// <summary>
    ///   选中幻灯片中的一个元素。
    /// </summary>
    /// <param name="elements">要选中的元素集合，需要是包含于该 Slide 的集合。</param>
    public void Select( IEnumerable<IElement> elements )
    {
      // Materialised once because the array is checked twice, filtered twice and then used as the
      // payload of the SelectionChanged event.
      var elementArray = elements as IElement[] ?? elements.ToArray();

      // 检查参数的合法性。
      Ensure.That( elementArray.All( x => x != null ) ).OtherwiseThrow( new ArgumentException( "指定选中的元素集合中存在 null 值。" ) );
      // Each requested element must be on this slide by id; otherwise ArgumentException is thrown
      // before the current selection is touched.
      Ensure.That( elementArray.All( Canvas.ElementCollection.ContainsById ) ).OtherwiseThrow( new ArgumentException( "指定选中的元素集合中存在 Slide 不包含的元素。" ) );

      // 执行选中的算法。
      _isUnselectCalledBySelect = true;
      // Clears the previous selection, with the flag set so Unselect does not raise its own
      // SelectionChanged.
      Unselect();
      _isUnselectCalledBySelect = false;

      // An empty request therefore clears the selection and returns without raising
      // SelectionChanged.
      if (!elementArray.Any())
      {
        return;
      }

      // 选中时默认状态下，排除选中的锁定状态元素以外的元素。如果只有锁定的元素，也只选中锁定的元素。不选中不符合条件的元素。
      _selectedElements.AddRange( elementArray.Where( x => !ElementProperty.GetIsLocked( x ) ) );

      // Example: requesting a locked A and an unlocked B selects only B; requesting only a locked
      // A falls back here and selects A.
      if (!_selectedElements.Any())
      {
        _selectedElements.AddRange( elementArray.Where( x => ElementProperty.GetIsLocked( x ) ) );
      }

      // 判断是否选中的需要把同组的元素也选中，如果导致全部元素都选中，那么就以一个元素来做选择。
      var newSelectedElements = ElementProperty.GetElementsInTheSameGroup( _selectedElements ).ToList();
      _selectedElements.Clear();
      _selectedElements.AddRange( newSelectedElements );
      // Forces a synchronous layout pass so element sizes and positions are current when the
      // selector receives the list.
      UpdateLayout();

      // ParentBoard is null for a slide that does not belong to a Board.
      Selector.Select( _selectedElements, ParentBoard );

      // The single-element notification goes to the first item; a locked element is selected but
      // not sent OnSelectedAlone, so its edit panel stays hidden.
      if (_selectedElements.IsOne<ISelectedAloneNotifiable>())
      {
        // ReSharper disable once SuspiciousTypeConversion.Global
        IElement selectedAloneElement = _selectedElements[0];

        // 锁定状态的元素点击后，变为不可编辑状态(隐藏操作面板)。
        if (!ElementProperty.GetIsLocked( selectedAloneElement ))
        {
          ( (ISelectedAloneNotifiable) selectedAloneElement ).OnSelectedAlone();
        }
      }

      // The event carries the requested array, not _selectedElements, which can differ after
      // locked elements are filtered out and groups are expanded.
      RaiseEvent( new RoutedCollectionChangedEventArgs<IElement>( SelectionChangedEvent, elementArray ) );
    }

    /// <summary>
    ///   在 Slide 被创建选中器时，将鼠标指针按下时事件发送给幻灯片，按下选择器。
    /// </summary>
    /// <param name="position">在幻灯片中的按下鼠标指针的相对位置</param>
    public void SelectDown( Point position )
    {
      // Forwarded only when Selector returns an instance; the property is virtual, so a subclass
      // can return null to turn off mouse selection.
      if (Selector != null)
      {
        Selector.SelectDown( position );
      }
    }

    /// <summary>
    ///   在 Slide 被创建选中器时，将鼠标指针移动时射发送给幻灯片，移动或伸缩选择器。
    /// </summary>
    /// <param name="position">在幻灯片中的按下鼠标指针的相对位置</param>
    public void SelectMove( Point position )
    {
      if (Selector != null)
      {
        Selector.SelectMove( position );
      }
    }

    /// <summary>
    ///   在 Slide 被创建选中器时，将鼠标指针弹起事件发送给幻灯片，弹起选择器。
    /// </summary>
    /// <param name="position">在幻灯片中的按下鼠标指针的相对位置</param>
    public void SelectUp( Point position )
    {
      if (Selector != null)
      {
        Selector.SelectUp( position );
      }
    }

    /// <summary>
    ///   取消选中幻灯片中的状态。
    /// </summary>
    public void Unselect()
    {
      // Nothing is selected: no selector call and no event.
      if (!_selectedElements.Any())
      {
        return;
      }

      // Mirrors Select: the first element gets OnUnselectedAlone unless it is locked, because
      // locked elements were never sent OnSelectedAlone.
      if (_selectedElements.IsOne<ISelectedAloneNotifiable>())
      {
        // ReSharper disable once SuspiciousTypeConversion.Global
        IElement unselectElement = _selectedElements[0];

        // 锁定状态的元素点击后，变为不可编辑状态(隐藏操作面板)。
        if (!ElementProperty.GetIsLocked( unselectElement ))
        {
          ( (ISelectedAloneNotifiable) unselectElement ).OnUnselectedAlone();
        }
      }

      // The list is cleared before the selector is told, so handlers reached from
      // Selector.Unselect already see an empty selection.
      _selectedElements.Clear();
      Selector.Unselect();

      // Raised only when Unselect is called directly; the payload is the now-empty selection list.
      if (!_isUnselectCalledBySelect)
      {
        RaiseEvent( new RoutedCollectionChangedEventArgs<IElement>( SelectionChangedEvent, _selectedElements ) );
      }
    }

    /// <summary>
    ///   获取选中的元素集合。
    /// </summary>
    /// <returns>选中的元素集合。</returns>
    /// <remarks>
    ///   此方法返回的为原始元素的集合的副本数组。
    ///   如果返回集合的改变需要同步到原始元素中，应使用浅拷贝等相关方式进行状态同步。
    /// </remarks>
    public IElement[] GetSelectedElements()
    {
      // Returns a new array, so changing it does not change the selection; use Select to change
      // it.
      return _selectedElements.ToArray();
    }

    /// <summary>
    ///   判断当前是否有元素被选中。
    /// </summary>
    /// <returns>如果当前有元素被选中，为 true；否则为 false。</returns>
    public bool IsElementsSelected()
    {
      return _selectedElements.Any();
    }

    /// <summary>
    ///   触发 <see cref="SlideChangedEvent"/>，将幻灯片标记为已修改。
    /// </summary>
    /// <param name="property"><see cref="DependencyProperty"/>，改变的属性值的标识符，用于判断是否是刷新元素的依赖属性。</param>
    public void RaiseSlideChangedEvent( DependencyProperty property )
    {
      // Set before raising, so handlers already see IsChanged as true; nothing in this class
      // resets it.
      IsChanged = true;

      var slideChangeRoutedEventArgs = new SlideChangeRoutedEventArgs( this, property ) {
        RoutedEvent = SlideChangedEvent
      };

      RaiseEvent( slideChangeRoutedEventArgs );
    }

    /// <summary>
    ///   为幻灯片添加工具元素。
    /// </summary>
    /// <param name="utilitiesElement">要添加的工具元素。</param>
    public void AddUtilities( UIElement utilitiesElement )
    {
      // Utility changes also mark the slide as changed, although utilities are outside the
      // drawing.
      UtilitiesGrid.Children.Add( utilitiesElement );
      RaiseSlideChangedEvent( null );
    }

    /// <summary>
    ///   移除幻灯片工具元素。
    /// </summary>
    /// <param name="utilitiesElement">要移除的工具元素。</param>
    public void RemoveUtilities( UIElement utilitiesElement )
    {
      UtilitiesGrid.Children.Remove( utilitiesElement );
      RaiseSlideChangedEvent( null );
    }

    /// <summary>
    ///   确定幻灯片是否包含特定工具元素。
    /// </summary>
    /// <param name="utilitiesElement">要检索的工具元素。</param>
    /// <returns>如果幻灯片包含指定工具元素，则为 true；否则为 false。</returns>
    public bool ContainsUtilities( UIElement utilitiesElement )
    {
      return UtilitiesGrid.Children.Contains( utilitiesElement );
    }

    /// <summary>
    ///   当幻灯片中添加元素时发生。
    /// </summary>
    public event RoutedCollectionChangedEventHandler<IElement> ElementsAdded
    {
      // Handlers are stored on the routed event, so they also receive ElementsAdded events
      // bubbling from child elements.
      add { AddHandler( ElementsAddedEvent, value ); }
      remove { RemoveHandler( ElementsAddedEvent, value ); }
    }

    /// <summary>
    ///   当幻灯片中删除某个或某些元素时发生。
    /// </summary>
    public event RoutedCollectionChangedEventHandler<IElement> ElementsRemoved
    {
      add { AddHandler( ElementsRemovedEvent, value ); }
      remove { RemoveHandler( ElementsRemovedEvent, value ); }
    }

    /// <summary>
    ///   当幻灯片中非添加、非删除操作源的元素改变时发生。
    /// </summary>
    public event RoutedElementsChangedEventHandler ElementsChanged
    {
      add { AddHandler( ElementsChangedEvent, value ); }
      remove { RemoveHandler( ElementsChangedEvent, value ); }
    }

    /// <summary>
    ///   当选定元素更改时发生。
    /// </summary>
    public event RoutedCollectionChangedEventHandler<IElement> SelectionChanged
    {
      add { AddHandler( SelectionChangedEvent, value ); }
      remove { RemoveHandler( SelectionChangedEvent, value ); }
    }

    public event RoutedEventHandler SlideChanged
    {
      add { AddHandler( SlideChangedEvent, value ); }
      remove { RemoveHandler( SlideChangedEvent, value ); }
    }

    /// <summary>
    /// The group and ungroup events are registered with ElementEvent as owner; these wrappers
    /// attach handlers on the slide so events bubbling from its elements reach them.
    /// </summary>
    public event EventHandler<ElementsGroupRoutedEventArgs> ElementsGrouped
    {
      add { AddHandler( ElementsGroupedEvent, value ); }
      remove { RemoveHandler( ElementsGroupedEvent, value ); }
    }

    public event EventHandler<ElementsGroupRoutedEventArgs> ElementsUngrouped
    {
      add { AddHandler( ElementsUngroupedEvent, value ); }
      remove { RemoveHandler( ElementsUngroupedEvent, value ); }
    }

    /// <summary>
    ///   在模板化的控件内容使用前调用。
    /// </summary>
    public override void OnApplyTemplate()
    {
      // Each part is optional; a template lacking one leaves that panel unhosted without an error.
      ContentPresenter contentPresenter = Template.FindName( ContentHostName, this ) as ContentPresenter;

      if (contentPresenter != null)
      {
        contentPresenter.Content = Canvas;
      }

      ContentPresenter utilitiesContentPresenter = Template.FindName( UtilitiesContentHostName, this ) as ContentPresenter;

      if (utilitiesContentPresenter != null)
      {
        utilitiesContentPresenter.Content = UtilitiesGrid;
      }

      // Falls back to the slide itself when the template has no reference part; the property stays
      // null until a template is applied.
      ReferenceElement = Template.FindName( "PART_ReferenceElement", this ) as FrameworkElement;

      if (ReferenceElement == null)
      {
        ReferenceElement = this;
      }
    }

    public FrameworkElement ReferenceElement { get; private set; }

    #region 内部方法

    /// <summary>
    ///   添加元素的内部方法。
    /// </summary>
    /// <param name="element">要添加的元素。</param>
    void AddInternal( IElement element )
    {
      // Rejects null and any element whose id is already present, so the same element cannot be
      // stacked twice.
      Ensure.ArgumentIsNotNull( () => element );
      Ensure.That( !Canvas.ElementCollection.ContainsById( element ) )
        .OtherwiseThrow( new InvalidOperationException( "不可向 Slide 中添加重复元素。" ) );

      // Example: adding three elements to an empty slide gives layers and ZIndex values 1, 2 and
      // 3, so the last added draws on top.
      _elementsMaxLayer++;
      element.SetLayer( _elementsMaxLayer );

      // The cast requires every IElement added here to derive from UIElement, otherwise
      // InvalidCastException is thrown after the layer counter has moved.
      Panel.SetZIndex( (UIElement) element, _elementsMaxLayer );
      Canvas.ElementCollection.Add( element );
    }

    /// <summary>
    ///   移除元素的内部方法。
    /// </summary>
    /// <param name="element">要移除的元素。</param>
    void RemoveInternal( IElement element )
    {
      Ensure.ArgumentIsNotNull( () => element );
      Ensure.That( Canvas.ElementCollection.ContainsById( element ) )
        .OtherwiseThrow( new ArgumentException( "不能删除 Slide 中不包含的元素。" ) );
      Canvas.ElementCollection.Remove( element );

      // Example: with layers 1, 2 and 3, removing 3 resets the counter to 2, while removing 2
      // leaves it at 3, so the next add gets 4. When the slide becomes empty the counter returns
      // to 0.
      if (element.GetLayer() >= _elementsMaxLayer)
      {
        _elementsMaxLayer = Elements.Any() ? (int) Math.Ceiling( Elements.Max( x => x.GetLayer() ) ) : 0;
      }
    }

    #endregion

    /// <summary>
    /// Sender is the slide whose class handler is running, so the cast holds even when the event
    /// came from an element.
    /// </summary>
    static void Slide_ElementsChanged( object sender, RoutedElementsChangedEventArgs e )
    {
      var slide = (Slide) sender;
      slide.RaiseSlideChangedEvent( null );
    }

    /// <summary>
    /// Elements are written in layer order; only ISavable elements and IUtilitiesElement utilities
    /// produce packages, but ElementCount counts every element on the canvas.
    /// </summary>
    public SaveInfo GetObjectData()
    {
      var info = SaveInfoFactory.New( this );
      info.SetString( "Id", Id );
      IEnumerable<SaveInfo> elementSaveInfos = GetSortedElements().OfType<ISavable>( ).Select( 
        savable => savable.GetObjectData() );
      IEnumerable<SaveInfo> utiliiesSaveInfos = Utilities.OfType<IUtilitiesElement>().Select(
      savable => savable.GetObjectData());
      info.AddPackages( elementSaveInfos );
      info.AddPackages( utiliiesSaveInfos );
      info.SetInt32( "ElementCount", Canvas.ElementCollection.Count );
      info.SetDouble( "Width", Width );
      info.SetDouble( "Height", Height );

      // Extensions and background are written after the packages, and SetObjectData reads them
      // back by key.
      info.SaveExtensions( Extensions );
      SaveBackground( info );
      return info;
    }

    public void SetObjectData( SaveInfo info )
    {
      // Clears the current elements through the collection overload, which snapshots first and
      // ignores protected flags; a non-empty slide raises ElementsRemoved and SlideChanged here.
      Remove( Elements );
      // Lazy query: packages are turned into objects only in the foreach below, after Id, size and
      // background are set. Extension keys are left for LoadExtensions, and a package that fails
      // to load is logged and dropped.
      IEnumerable<ISavable> savables = info.PackageCollection.Where( pair => !DataKeyManager.IsExtensionKey( pair.Key ) )
        .Select( pair => {
          try
          {
            return pair.ToObject();
          }
          catch (Exception ex)
          {
            LogService.WriteError( "Load Element Error.", ex );
            return null;
          }
        } )
        .Where( savable => savable != null );
      // A missing or empty Id makes the setter throw, after the old elements have already been
      // removed.
      Id = info.GetItem( "Id" );
      // When the key is missing, the current Width and Height are kept as defaults.
      Width = info.GetDouble( "Width", Width );
      Height = info.GetDouble( "Height", Height );
      // 背景设置应当在元素的设置之前，以便元素之间的关系设置。
      Background = RestoreBackground( info );

      foreach (ISavable savable in savables)
      {
        var element = savable as IElement;

        if (element != null)
        {
          // Each element goes through the single Add, so layers are numbered again in load order;
          // because GetObjectData writes elements in layer order, their stacking order is kept.
          Add( element );
        }
        else if (savable is IUtilitiesElement)
        {
          // Packages that are neither elements nor utilities are dropped.
          AddUtilities( (UIElement) savable );
        }
      }

      // Cleared only after every package is added; an exception earlier leaves the slide marked as
      // waiting.
      IsWaitingForData = false;

      // Extensions load last, after all elements and utilities exist.
      info.LoadExtensions( Extensions );
    }

    /// <summary>
    /// Handles three brush kinds; any other brush, or a null Background, writes no BackgroundType,
    /// so RestoreBackground later returns null.
    /// </summary>
    public void SaveBackground( SaveInfo info )
    {
      if (Background is SolidColorBrush)
      {
        info.AddItem( "BackgroundType", "SolidColorBrush" );
        // Color.ToString gives a #AARRGGBB string that ColorConverter reads back in
        // RestoreBackground.
        string back = ( ( Background as SolidColorBrush ) ).Color.ToString();
        info.AddItem( "BackgroundValue", back );
      }
      else if (Background is ImageBrush)
      {
        info.AddItem( "BackgroundType", "ImageBrush" );
        var imageBrush = Background as ImageBrush;

        if (imageBrush != null)
        {
          var bitmapImage = imageBrush.ImageSource as BitmapImage;

          if (bitmapImage != null)
          {
            Uri uri = bitmapImage.UriSource;

            if (uri != null)
            {
              // Only a BitmapImage with a UriSource can be saved as a resource; the local file
              // path is stored, not the pixels.
              info.AddResource( "BackgroundImage", uri.LocalPath );
            }

            // Stretch and tile mode are written whenever the source is a BitmapImage, even without
            // a URI, but restore needs the image resource to use them.
            info.AddItem( "BackgroundImageStretch", ( ( Background as ImageBrush ) ).Stretch.ToString() );
            info.AddItem( "BackgroundImageTileMode", imageBrush.TileMode.ToString() );
          }
        }
      }
      else if (Background is VisualBrush)
      {
        info.AddItem( "BackgroundType", "VisualBrush" );
        VisualBrush visualBrush = Background as VisualBrush;
        Grid backGrid = visualBrush.Visual as Grid;

        if (backGrid != null)
        {
          var gridBrush = backGrid.Background as SolidColorBrush;

          if (gridBrush != null)
          {
            string back = gridBrush.Color.ToString();
            info.AddItem( "BackgroundValue", back );
          }

          // The image is expected as the grid's first child; a grid with no children makes this
          // indexer throw.
          var image = backGrid.Children[0] as Image;

          if (image != null)
          {
            var bitmapImage = image.Source as BitmapImage;

            if (bitmapImage != null)
            {
              Uri uri = bitmapImage.UriSource;

              if (uri != null)
              {
                info.AddResource( "BackgroundImage", uri.LocalPath );
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Rebuilds the brush written by SaveBackground; an unknown type or a missing image resource
    /// returns null, which SetObjectData assigns to Background.
    /// </summary>
    public Brush RestoreBackground( SaveInfo info )
    {
      string backType = info.GetString( "BackgroundType", "UnKnow" );

      switch (backType)
      {
        case "SolidColorBrush":
          {
            string back = info.GetString( "BackgroundValue", "#FFFFFF" );
            // Defaults to white when the value is missing; a malformed string makes ColorConverter
            // throw rather than return null.
            object backColor = ColorConverter.ConvertFromString( back );
            if (backColor != null)
            {
              return new SolidColorBrush( (Color) backColor );
            }
          }
          break;
        case "ImageBrush":
          {
            string resource = info.GetResource( "BackgroundImage" );

            // Without the image resource no brush can be built, so the method falls through to
            // null.
            if (resource == null)
            {
              break;
            }

            var imageSource = new BitmapImage();
            imageSource.BeginInit();
            // OnLoad decodes the whole image during EndInit, so PixelWidth and PixelHeight are
            // ready below and the file is not kept open afterwards.
            imageSource.CacheOption = BitmapCacheOption.OnLoad;
            imageSource.UriSource = new Uri( resource );
            imageSource.EndInit();
            Stretch backImageStretch = info.GetEnum( "BackgroundImageStretch", Stretch.None );
            var backImageIme = new ImageBrush {
              ImageSource = imageSource,
              Stretch = backImageStretch,
            };
            TileMode tileMode = info.GetEnum( "BackgroundImageTileMode", TileMode.None );

            // Example: a 200×100 pixel image with tiling gets an absolute Viewport of 0,0,200,100,
            // so the image repeats at its pixel size; with TileMode.None it is simply stretched.
            if (tileMode != TileMode.None)
            {
              backImageIme.TileMode = tileMode;
              backImageIme.ViewportUnits = BrushMappingMode.Absolute;
              backImageIme.Viewport = new Rect( 0d, 0d, imageSource.PixelWidth, imageSource.PixelHeight );
            }

            return backImageIme;
          }
        // Rebuilt as a grid with the saved colour behind the image, always tiled at the image's
        // pixel size; stretch and tile settings are not stored for this kind.
        case "VisualBrush":
          {
            string back = info.GetString( "BackgroundValue", "#FFFFFF" );
            object backColor = ColorConverter.ConvertFromString( back );

            if (backColor != null)
            {
              Color solidColor = (Color) backColor;
              string resource = info.GetResource( "BackgroundImage" );
              // A valid colour alone is not enough: without the image resource this returns null.
              if (resource == null)
              {
                break;
              }

              var imageSource = new BitmapImage();
              imageSource.BeginInit();
              imageSource.CacheOption = BitmapCacheOption.OnLoad;
              imageSource.UriSource = new Uri( resource );
              imageSource.EndInit();
              var refImage = new Image {
                Source = imageSource
              };

              var grid = new Grid();
              grid.Background = new SolidColorBrush( solidColor );
              grid.Children.Add( refImage );
              var visual = new VisualBrush {
                TileMode = TileMode.Tile,
                ViewportUnits = BrushMappingMode.Absolute,
                Viewport = new Rect( 0, 0, imageSource.PixelWidth, imageSource.PixelHeight ),
                Visual = grid
              };

              return visual;
            }

          }
          break;
      }

      return null;
    }

    /// <summary>
    /// All slides share ElementSelector.Instance unless a subclass overrides this.
    /// </summary>
    protected virtual ElementSelector Selector
    {
      get { return ElementSelector.Instance; }
    }

    /// <summary>
    ///   根据元素的 <see cref="IElement.Id"/>，检索通过 <see cref="IElement.Id"/> 指定的元素。
    /// </summary>
    /// <param name="id">指定元素的的唯一标标识。</param>
    /// <returns>指定标识的元素，如果找不到，则返回 null。</returns>
    public IElement GetElementById( string id )
    {
      // SingleOrDefault returns null when no id matches and throws InvalidOperationException when
      // two elements share the id.
      return Canvas.ElementCollection.SingleOrDefault( e => ElementProperty.GetId( e ) == id );
    }

    /// <summary>
    /// 获取该 Slide 的扩展管理集合实例。
    /// </summary>
    public ExtensionCollection<Slide> Extensions { get; private set; }

    /// <summary>
    /// Builds three horizontal and three vertical Grid lines along the edges and centre lines of
    /// the slide area. Example: a 1920×1080 slide starting at 0,0 gives horizontal lines at y 0,
    /// 540 and 1080 spanning x 0 to 1920, and vertical lines at x 0, 960 and 1920 spanning y 0 to
    /// 1080.
    /// </summary>
    public ElementAlignments GetCustomizedAlignments( FrameworkElement relativeToSlide )
    {
      var oldCustomizedSlideRegion = new SlideRect(new SlidePoint(), new SlideSize( Width, Height ));

      double centerX = ( oldCustomizedSlideRegion.Left + oldCustomizedSlideRegion.Right ) / 2;
      double centerY = ( oldCustomizedSlideRegion.Top + oldCustomizedSlideRegion.Bottom ) / 2;
      var horizontalLines = new AlignmentLine[] {
                new AlignmentLine( oldCustomizedSlideRegion.Top, oldCustomizedSlideRegion.Left, oldCustomizedSlideRegion.Right, AlignmentLineType.Grid ),
                new AlignmentLine( centerY, oldCustomizedSlideRegion.Left, oldCustomizedSlideRegion.Right, AlignmentLineType.Grid ),
                new AlignmentLine( oldCustomizedSlideRegion.Bottom, oldCustomizedSlideRegion.Left, oldCustomizedSlideRegion.Right, AlignmentLineType.Grid ),
              };


      var verticalLines = new AlignmentLine[] {
                new AlignmentLine( oldCustomizedSlideRegion.Left, oldCustomizedSlideRegion.Top, oldCustomizedSlideRegion.Bottom, AlignmentLineType.Grid ),
                new AlignmentLine( centerX, oldCustomizedSlideRegion.Top, oldCustomizedSlideRegion.Bottom, AlignmentLineType.Grid ),
                new AlignmentLine( oldCustomizedSlideRegion.Right, oldCustomizedSlideRegion.Top, oldCustomizedSlideRegion.Bottom, AlignmentLineType.Grid ),
              };
      return new ElementAlignments( horizontalLines, verticalLines );
    }

    /// <summary>
    /// Copies by a save and load round trip, then gives the copy a new 32-digit id so both slides
    /// can exist side by side.
    /// </summary>
    public Slide Clone()
    {
      var savinfo = GetObjectData();
      var slide = savinfo.ToObject<Slide>();
      slide.Id = Guid.NewGuid().ToString( "N" );
      return slide;
    }

    /// <summary>
    /// Only elements that implement ICacheable are called; utilities are not included.
    /// </summary>
    public void LoadCache()
    {
      Elements.OfType<ICacheable>().ForEach( element => element.LoadCache());
    }

    public void Cache()
    {
      Elements.OfType<ICacheable>().ForEach( element => element.Cache() );
    }
  }
}
