/*
 * Holds a fixed snapshot of an ink element, the device id that produced it and its creation time,
 * all set once at construction.
 */
using System;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks;

internal class InkRecorder
{
    private readonly Element _ink;
    private readonly int _deviceId;
    private readonly DateTime _creationTime;

    public InkRecorder(Element ink, DateTime creationTime, int deviceId)
    {
        _ink = ink;
        _creationTime = creationTime;
        _deviceId = deviceId;
    }

    public Element Ink => _ink;

    public int DeviceId => _deviceId;

    public DateTime CreationTime => _creationTime;
}
