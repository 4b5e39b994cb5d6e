using System.Windows;
using Sytazo.Windows;

namespace Sytazo.GurnetUI;

/// <summary>
/// Resource file name formats by the window width they apply from, and how a width is put on an adaptive condition.
/// </summary>
public interface IAdaptiveResourceInfo
{
    Dictionary<double, string> AdaptiveResourceFormats { get; }

    void AssignAdaptiveValue(AdaptiveCondition condition, double value);
}

/// <summary>
/// Resource file name formats by the window size they apply from, and how a size is put on an adaptive condition.
/// </summary>
public interface IAdaptiveResourceInfo2
{
    Dictionary<Size, string> AdaptiveResourceFormats2 { get; }

    void AssignAdaptiveValue(AdaptiveCondition condition, Size value);
}
