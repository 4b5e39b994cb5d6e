/*
 * Shows an audio device's name and peak level in a clickable control, handing the drawing of the
 * level to an AudioPeakBox found as the template part PART_AudioPeakBox. Each change of Peak is
 * copied onto that part's AudioPeak, but only while the part exists; this class does not push an
 * earlier value once the template arrives.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Sytazo.DordaVan.Controls;

/// <summary>
///     <para>音频设备项 Item 控件</para>
///     <para>Created time：2023/4/3 16:36:42</para>
/// </summary>
public class AudioDeviceItem : ButtonBase
{
    /// <summary>
    /// Template part name, looked up again on every read of the AudioPeakBox property.
    /// </summary>
    private static readonly string PartAudioPeakBox;

    public static readonly DependencyProperty PeakProperty;
    public static readonly DependencyProperty AudioDeviceNameProperty;

    static AudioDeviceItem()
    {
        PartAudioPeakBox = "PART_AudioPeakBox";

        PeakProperty = DependencyProperty.Register("Peak", typeof(float), typeof(AudioDeviceItem),
            new PropertyMetadata(0f, PeakChangedCallback));

        AudioDeviceNameProperty = DependencyProperty.Register("AudioDeviceName", typeof(string),
            typeof(AudioDeviceItem),
            new PropertyMetadata(null));

        DefaultStyleKeyProperty.OverrideMetadata(typeof(AudioDeviceItem),
            new FrameworkPropertyMetadata(typeof(AudioDeviceItem)));
    }

    /// <summary>
    /// Null before the template is applied, or when the part is missing or is not an AudioPeakBox.
    /// </summary>
    private AudioPeakBox AudioPeakBox => GetTemplateChild(PartAudioPeakBox) as AudioPeakBox;

    /// <summary>
    ///     设备峰值
    /// </summary>
    public float Peak
    {
        get => (float)GetValue(PeakProperty);
        set => SetValue(PeakProperty, value);
    }

    /// <summary>
    ///     音频设备名称
    /// </summary>
    public string AudioDeviceName
    {
        get => (string)GetValue(AudioDeviceNameProperty);
        set => SetValue(AudioDeviceNameProperty, value);
    }

    private static void PeakChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        // Peak changes that arrive before the template exists are dropped here rather than stored
        // for later.
        if (obj is not AudioDeviceItem audioDeviceItem || audioDeviceItem.AudioPeakBox == null)
        {
            return;
        }

        // SetCurrentValue changes the meter's value without replacing a binding or local value the
        // template may have set on AudioPeak.
        audioDeviceItem.AudioPeakBox.SetCurrentValue(AudioPeakBox.AudioPeakProperty, e.NewValue);
    }
}
