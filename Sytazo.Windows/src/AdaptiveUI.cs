/*
 * Tracks the size of an element's window and turns AdaptiveCondition objects on and off. Attaching
 * hooks the element's Loaded and Unloaded events. When the element loads, the code finds its
 * window, hooks the window's SizeChanged and evaluates once. Each evaluation picks at most one
 * condition from each of the width, height and size lists, exits the conditions that dropped out,
 * then enters the new ones. _active carries the applied set from one evaluation to the next.
 */
using System.Collections.ObjectModel;
using System.Windows.Media.Animation;

namespace Sytazo.Windows;

/// <summary>
///     表示一个自适应条件：窗口宽、高或尺寸达到最小值时生效，生效时应用 <see cref="Setters" /> 并执行 <see cref="EnterActions" />，
///     失效时清除这些值并执行 <see cref="ExitActions" />。未设置的最小值（NaN 或 <see cref="Size.Empty" />）不参与判断。
/// </summary>
public class AdaptiveCondition
{
    public double MinWindowWidth { get; set; } = double.NaN;

    public double MinWindowHeight { get; set; } = double.NaN;

    public Size MinWindowSize { get; set; } = Size.Empty;

    public Collection<AdaptiveSetter> Setters { get; } = new();

    public TriggerActionCollection EnterActions { get; } = new();

    public TriggerActionCollection ExitActions { get; } = new();
}

/// <summary>
///     自适应 UI：附加到元素后，按元素所在窗口的尺寸从 <see cref="Triggers" /> 中选出生效的条件。
///     宽度、高度、尺寸三组条件各取满足的最小值最大的一个。
/// </summary>
public class AdaptiveUI
{
    /// <summary>
    /// Setting this detaches the previous instance and attaches the new one; an instance keeps a
    /// single _element, so it serves one element at a time.
    /// </summary>
    public static readonly DependencyProperty AdaptiveProperty = DependencyProperty.RegisterAttached(
        "Adaptive", typeof(AdaptiveUI), typeof(AdaptiveUI), new PropertyMetadata(null, OnAdaptiveChanged));

    private readonly List<AdaptiveCondition> _active = new();
    private FrameworkElement? _element;
    private Window? _window;

    public AdaptiveTriggerCollection Triggers { get; } = new();

    public static void SetAdaptive(DependencyObject element, AdaptiveUI? value) => element.SetValue(AdaptiveProperty, value);

    public static AdaptiveUI? GetAdaptive(DependencyObject element) => (AdaptiveUI?)element.GetValue(AdaptiveProperty);

    private static void OnAdaptiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not FrameworkElement element)
        {
            return;
        }

        (e.OldValue as AdaptiveUI)?.Detach();
        (e.NewValue as AdaptiveUI)?.Attach(element);
    }

    private void Attach(FrameworkElement element)
    {
        _element = element;
        element.Loaded += OnLoaded;
        element.Unloaded += OnUnloaded;
        // Loaded has already fired for an element that is in the tree, so the first evaluation
        // runs here.
        if (element.IsLoaded)
        {
            OnLoaded(element, new RoutedEventArgs());
        }
    }

    private void Detach()
    {
        if (_element is null)
        {
            return;
        }

        // Unhooks the window before the element handlers go, so no later resize reaches this
        // instance.
        OnUnloaded(_element, new RoutedEventArgs());
        _element.Loaded -= OnLoaded;
        _element.Unloaded -= OnUnloaded;
        _element = null;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        _window = Window.GetWindow(_element);
        // An element with no hosting window gets no evaluation and no resize hook.
        if (_window is null)
        {
            return;
        }

        _window.SizeChanged += OnWindowSizeChanged;
        Update(new Size(_window.ActualWidth, _window.ActualHeight));
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        if (_window is not null)
        {
            _window.SizeChanged -= OnWindowSizeChanged;
            _window = null;
        }
    }

    private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e) => Update(e.NewSize);

    private void Update(Size windowSize)
    {
        var matched = new List<AdaptiveCondition>();
        // Entries whose minimum fits are kept in list order and AddLast takes the last one; for a
        // list holding 600 and 900, a width of 800 picks 600 and a width of 1000 picks 900. A
        // condition found in two lists is added once.
        AddLast(matched, Triggers.WidthSortedList.Where(x => x.Key <= windowSize.Width).Select(x => x.Value));
        AddLast(matched, Triggers.HeightSortedList.Where(x => x.Key <= windowSize.Height).Select(x => x.Value));
        AddLast(matched, Triggers.SizeSortedList
            .Where(x => x.Value.size.Width <= windowSize.Width && x.Value.size.Height <= windowSize.Height)
            .Select(x => x.Value.condition));

        // Exits run before entries so that when a leaving and an arriving condition set the same
        // property, the arriving value is the one left in place. ClearValue removes the local
        // value, so the property falls back to its style or default value.
        foreach (var condition in _active.Except(matched).ToList())
        {
            _active.Remove(condition);
            foreach (var setter in condition.Setters)
            {
                FindTarget(setter)?.ClearValue(setter.Property);
            }

            Invoke(condition.ExitActions);
        }

        foreach (var condition in matched.Except(_active).ToList())
        {
            _active.Add(condition);
            foreach (var setter in condition.Setters)
            {
                FindTarget(setter)?.SetValue(setter.Property, setter.GetValue());
            }

            Invoke(condition.EnterActions);
        }
    }

    private static void AddLast(List<AdaptiveCondition> list, IEnumerable<AdaptiveCondition> sorted)
    {
        var last = sorted.LastOrDefault();
        if (last is not null && !list.Contains(last))
        {
            list.Add(last);
        }
    }

    /// <summary>
    /// An explicit Target wins; an empty TargetName means the attached element; otherwise the name
    /// is looked up in the element's name scope, and a miss yields null, which the callers skip.
    /// </summary>
    private DependencyObject? FindTarget(AdaptiveSetter setter)
        => setter.Target ?? (string.IsNullOrEmpty(setter.TargetName)
            ? _element
            : _element?.FindName(setter.TargetName) as DependencyObject);

    private void Invoke(TriggerActionCollection actions)
    {
        // Only BeginStoryboard actions are run; each storyboard starts with the attached element
        // as the scope for its target names.
        foreach (var action in actions.OfType<BeginStoryboard>())
        {
            action.Storyboard?.Begin(_element);
        }
    }
}
