/*
 * Static relay for bulk-erase notifications. Library code raises the start, running, complete and
 * selection-erase events through the internal On methods, and outside code subscribes to the
 * public events or reads IsReady. The argument classes carry the slide, the eraser and an integer
 * rectangle; the complete event also lists deleted and new inks.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Sytazo.Paint.Inks;

namespace Sytazo.Paint
{
    /// <summary>
    /// 批量擦除发生时的事件帮助类
    /// </summary>
    public static class EraseEventHelper
    {
        //外部初始化
        public static Func<bool> IsReadyInvoker { private get; set; }

        /// <summary>
        /// Calls IsReadyInvoker on every read, so the delegate must be assigned before IsReady is
        /// used.
        /// </summary>
        public static bool IsReady
        {
            get { return IsReadyInvoker(); }
        }


        public static event EventHandler<EraseStartEventArgs> EraseStart;

        internal static void OnEraseStart(object sender, EraseStartEventArgs args)
        {
            // Nothing is raised when there are no subscribers; the same holds for the other On
            // methods.
            EraseStart?.Invoke(sender, args);
        }


        public static event EventHandler<EraseRunningEventArgs> EraseRunning;

        internal static void OnEraseRunning(object sender, EraseRunningEventArgs args)
        {
            EraseRunning?.Invoke(sender, args);
        }


        public static event EventHandler<EraseCompleteEventArgs> EraseComplete;

        internal static void OnEraseComplete(object sender, EraseCompleteEventArgs args)
        {
            EraseComplete?.Invoke(sender, args);
        }


        public static event EventHandler<SelectionEraseEventArgs> SelectionEraseInvoked;

        internal static void OnSelectionEraseInvoked(object sender, SelectionEraseEventArgs args)
        {
            SelectionEraseInvoked?.Invoke(sender, args);
        }

    }

    /// <summary>
    /// Shared payload of the three bulk-erase stages; X, Y, Width and Height are whole numbers.
    /// </summary>
    public class EraseEventArgs : OperationSynchronousEventArgs
    {
        public EraserHandler CurrentEraser { get; set; }

        public int X { get; set; }

        public int Y { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }
    }

    public class EraseStartEventArgs : EraseEventArgs
    {
        /// <summary>
        /// 批量擦除开始时的事件参数
        /// </summary>
        public EraseStartEventArgs()
        {

        }
    }

    public class EraseRunningEventArgs : EraseEventArgs
    {
        /// <summary>
        /// 批量擦除中时的事件参数
        /// </summary>
        public EraseRunningEventArgs()
        {

        }
    }

    public class EraseCompleteEventArgs : EraseEventArgs
    {
        /// <summary>
        /// 批量擦除完成后的事件参数
        /// </summary>
        public EraseCompleteEventArgs()
        {

        }

        /// <summary>
        /// Filled in by whoever raises the event; the constructor leaves these properties null.
        /// </summary>
        public string CurrentSlideId { get; set; }

        public List<Ink> DeleteInks { get; set; }

        public List<Ink> NewInks { get; set; }
    }

    /// <summary>
    /// Derives from EventArgs directly, so it lacks LocalOperation and carries its own
    /// AttatchedSlide instead of AttachedSlide.
    /// </summary>
    public class SelectionEraseEventArgs : EventArgs
    {
        /// <summary>
        /// 擦除时能接受到的东西
        /// </summary>
        /// <param name="type">擦除动作的类型。</param>
        public SelectionEraseEventArgs(SelectionEraseType type)
        {
            // The erase type is fixed at construction; the other properties can only be assigned
            // from within this assembly.
            EraseType = type;
        }

        public enum SelectionEraseType
        {
            Point,
            Rect,
            Path
        }

        /// <summary>
        /// 触发类型
        /// </summary>
        public Windows.Input.DeviceType DeviceType { get; internal set; }

        /// <summary>
        /// 擦除动作的类型
        /// </summary>
        public SelectionEraseType EraseType { get; private set; }

        public Slide AttatchedSlide { get; internal set; }

        public Point TappedPosition { get; internal set; }

        public Rect ContainedBounds { get; internal set; }

        public System.Windows.Media.Geometry ContainedGeometry { get; internal set; }
    }
}
