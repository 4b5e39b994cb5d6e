using System;
using System.ComponentModel;
using Sytazo.Documents;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint
{
    /// <summary>
    /// 白板服务。
    /// </summary>
    public interface IBoardService : IElementsService, IElementsEventSource, ISlideService, ISlideEventSource, INotifyPropertyChanged
    {
        /// <summary>
        /// 获取白板。
        /// </summary>
        Board Board { get; }

        /// <summary>
        /// 当前幻灯片。
        /// </summary>
        Slide CurrentSlide { get; }

        /// <summary>
        /// 幻灯片数量。
        /// </summary>
        int SlideCount { get; }

        /// <summary>
        /// 模式。
        /// </summary>
        Mode CurrentMode { get; set; }

        /// <summary>
        /// 当前幻钒片索引
        /// </summary>
        int CurrentSlideIndex { get; }

        /// <summary>
        /// 获取当前选中的所有图形。
        /// </summary>
        /// <returns>当前选中的所有图形。</returns>
        Element[] GetSelectedElements();

        /// <summary>
        /// 白板状态。
        /// </summary>
        BoardState State { get; }

        /// <summary>
        /// 撤消重做管理器。
        /// </summary>
        IUndoRedoProvider UndoRedo { get; set; }

        string AddResource(string resourcePath);

        /// <summary>
        /// 关联的白板发生变化切换事件。
        /// </summary>
        event EventHandler AssociatedBoardChanged;

        /// <summary>
        /// 撤消重做启用状态发生变化。
        /// </summary>
        event EventHandler UndoRedoEnableChanged;

        /// <summary>
        /// 模式发生变化。
        /// </summary>
        event EventHandler<ModeChangeEventArgs> ModeChanged;

        /// <summary>
        /// 模式正在发生变化。
        /// </summary>
        event EventHandler<ModeChangeEventArgs> ModeChanging;

    }
}
