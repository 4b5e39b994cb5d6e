/*
 * Combines the element and slide services and their event sources into one interface for driving a
 * board. It adds the board, its current slide and index, the slide count, the current mode,
 * settings and a replaceable undo/redo provider. Mode switches are announced through ModeChanging
 * and ModeChanged with the same ModeChangeEventArgs type. Other property changes go through
 * INotifyPropertyChanged. AddResource hands back the stored resource's URI as a string.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using Sytazo.Documents;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Framework
{
    public interface IBoardService : IElementsService, IElementsEventSource, ISlideService, ISlideEventSource, INotifyPropertyChanged
    {
        Board Board { get; }

        Slide CurrentSlide { get; }

        int SlideCount { get; }

        event EventHandler AssociatedBoardChanged;

        Mode CurrentMode { get; set; }

        int CurrentSlideIndex { get; }
        [Obsolete("此方法将会存在一次数组复制影响性能，建议使用 GetReadOnlySelectedElements代替")]
        Element[] GetSelectedElements();
        ReadOnlyCollection<Element> GetReadOnlySelectedElements();
        BoardSettingsProvider BoardSettings { get; }

        IUndoRedoProvider UndoRedo { get; set; }
        event EventHandler UndoRedoEnableChanged;

        event EventHandler<ModeChangeEventArgs> ModeChanged;
        event EventHandler<ModeChangeEventArgs> ModeChanging;

        /// <summary>
        /// 添加图片、视频等资源至资源库并返回资源URI。
        /// 资源路径应为本地绝对路径。
        /// </summary>
       /// <param name="resourcePath"></param>
       /// <returns></returns>
        string AddResource(string resourcePath);
    }
}
