using System;

namespace Sytazo.Pipe
{
    /// <summary>
    /// 数据通道接收到数据事件参数
    /// </summary>
    public class BytePipeEventArgs : EventArgs
    {
    }
}
