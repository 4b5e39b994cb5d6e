/*
 * An empty BoardSettings subclass, marked obsolete and hidden from editor browsing; it adds no
 * members.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Features.Controls.Navigation;

[Obsolete("暂时不需要这个类，元素暂时只有光标需要拿到")]
[EditorBrowsable(EditorBrowsableState.Never)]

public class ElementSpotMonitorSettings : BoardSettings
{
}
