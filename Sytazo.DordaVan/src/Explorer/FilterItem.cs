/*
 * Describes one filter button. Setting Filter also sets the display Name, which is looked up
 * through Lang.Get. Every setter raises PropertyChanged on each assignment, even when the value is
 * unchanged, so bound buttons update.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Windows.Localization;

namespace Sytazo.DordaVan.Explorer;

public class FilterItem : INotifyPropertyChanged
{
    private string _name;
    private EasiFilterType _filter;
    private FilterItemPosition _position;
    private bool _isChecked;

    /// <summary>
    /// 过滤器的名字。
    /// </summary>
    public string Name
    {
        get => _name;
        // Name is private to set, so it can only follow Filter.
        private set
        {
            _name = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// 过滤器的类型。
    /// </summary>
    public EasiFilterType Filter
    {
        get => _filter;
        set
        {
            _filter = value;
            // Name is updated and announced before Filter's own notification, so a handler
            // reacting to Filter already sees the new Name.
            Name = ConvertFilterTypeToName(_filter);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// 过滤器的位置。
    /// </summary>
    public FilterItemPosition Position
    {
        get => _position;
        set
        {
            _position = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// 按钮状态是否被选中。
    /// </summary>
    public bool IsChecked
    {
        get => _isChecked;
        set
        {
            _isChecked = value;
            OnPropertyChanged();
        }
    }

    private string ConvertFilterTypeToName(EasiFilterType type)
    {
        // The key is the prefix plus the enum member's name, for example "Lang.EasiExplorer.N" for
        // a member named N. A value that is not a defined member makes GetName return null,
        // leaving only the prefix.
        return Lang.Get("Lang.EasiExplorer." + System.Enum.GetName(typeof(EasiFilterType), type));
    }

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
