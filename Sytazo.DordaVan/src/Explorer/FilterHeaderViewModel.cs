/*
 * Holds the ordered FilterItem list behind a filter header and sets each item's Position and
 * IsChecked as items are added. The template selector relies on those values to pick first, middle
 * and last looks. The collection is created once, and its change handler is attached in the
 * constructor.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.DordaVan.Explorer;

/// <summary>
/// <see cref="FilterHeader"/> 控件的 ViewModel。
/// </summary>
public class FilterHeaderViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// 属性改变事件。
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// 初始化一个 <see cref="FilterHeaderViewModel"/> 的新实例。
    /// </summary>
    public FilterHeaderViewModel()
    {
        Filters.CollectionChanged += Filters_CollectionChanged;
    }

    /// <summary>
    /// 过滤条件的集合。
    /// </summary>
    public ObservableCollection<FilterItem> Filters { get; } = new();

    /// <summary>
    /// 过滤条件集合改变时。
    /// </summary>
    /// <param name="sender"><see cref="Filters"/> 本身。</param>
    /// <param name="e"><see cref="Filters"/> 变更事件属性。</param>
    protected virtual void Filters_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // Only NewStartingIndex is read. It is -1 for removals and resets, so those change no
        // positions. Example: adding three items in order makes index 0 First and checked, then
        // index 1 Last, then index 2 Last while index 1 turns Middle.
        if (e.NewStartingIndex == 0)
        {
            Filters[e.NewStartingIndex].Position = FilterItemPosition.First;
            Filters[e.NewStartingIndex].IsChecked = true;
        }
        else if (e.NewStartingIndex > 0)
        {
            Filters[e.NewStartingIndex].Position = FilterItemPosition.Last;
            Filters[e.NewStartingIndex].IsChecked = false;

            // At index 1 the previous item is the first one, which must stay First.
            if (e.NewStartingIndex > 1)
            {
                Filters[e.NewStartingIndex - 1].Position = FilterItemPosition.Middle;
            }
        }
    }

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
