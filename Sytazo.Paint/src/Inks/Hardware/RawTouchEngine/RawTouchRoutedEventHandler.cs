namespace Sytazo.Paint.Inks.Hardware.RawTouchEngine
{
    /// <summary>
    /// 引用tuioToolkitSm2.0.6，发送TUIO数据或者在VS2017和Win10 SDK 15050下编译存在问题，重写该类避免编译异常
    /// </summary>
    public delegate void RawTouchRoutedEventHandler(object sender, RawTouchEventArgs e);
}
