using System;
using System.Collections.Generic;
using Sytazo.Windows.TextEditor;

namespace Sytazo.Paint.Texts
{
    /// <summary>
    ///  提供获取所有可使用的文本编辑器（如，选中态的文本编辑器）
    /// </summary>
    public interface IActiveTextEditors
    {
        /// <summary>
        ///  获取当前可用的文本编辑器
        /// </summary>
        List<TextEditor> GetActiveTextEditors();
    }

    /// <summary>
    /// 提供获取所有包含的文本编辑器（所有的文本编辑器框，不限选择态）
    /// </summary>
    public interface IContainsTextEditors
    {
        /// <summary>
        ///  获取当前包含的文本编辑器
        /// </summary>
        List<TextEditor> GetContainsTextEditors();
    }

    /// <summary>
    /// 自定义文本对象类型（类似于图形，视图等）
    /// </summary>
    public interface ICustomTextEditor : IActiveTextEditors, IContainsTextEditors
    {
        /// <summary>
        ///  文本编辑器属性当前可否反馈给该对象
        /// </summary>
        /// <value>
        ///  是否存在文本编辑器的属性
        /// </value>
        bool PropertyFeedback { get; }

        /// <summary>
        /// 字体编辑器是否可编辑
        /// </summary>
        bool DisplayEditable { get; }
    }

    /// <summary>
    /// 可以反映当前包含的文本编辑器是否发生变化的接口
    /// </summary>
    public interface IMutableTextEditors : IContainsTextEditors
    {
        /// <summary>
        /// 文本编辑起发生变化的回调事件
        /// </summary>
        event Action<IEnumerable<TextEditor>> OnTextEditorMutated;
    }
}
