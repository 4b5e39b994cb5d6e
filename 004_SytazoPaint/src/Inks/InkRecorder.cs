/*
 * Holds an immutable record of a created ink element together with the device that produced it and
 * the time it was created.
 */
using System;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 记录生成的墨迹及其生成时间
    /// </summary>
    internal class InkRecorder
    {
        public Element Ink { get; }
        public int DeviceId { get; }
        public DateTime CreationTime { get; }


        public InkRecorder(Element ink, DateTime creationTime, int deviceId)
        {
            Ink = ink;
            CreationTime = creationTime;
            DeviceId = deviceId;
        }
    }
}
