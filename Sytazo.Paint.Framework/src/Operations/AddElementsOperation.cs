using System.Collections.Generic;

namespace Sytazo.Paint.Framework.Operations;

/// <summary>
/// 增加元素的撤销重做
/// </summary>
public class AddElementsOperation : ElementsAddOrRemoveOperation
{

    /// <summary>
    /// 构造 <see cref="AddElementsOperation"/>
    /// </summary>
    /// <param name="slide">元素渲染的的page</param>
    /// <param name="elements">指定添加的元素</param>
    public AddElementsOperation(Slide slide, IEnumerable<Element> elements)
        : base(slide, elements)
    {
    }

    /// <summary>
    /// 构造 <see cref="AddElementsOperation"/>
    /// </summary>
    /// <param name="slide">元素渲染的的page</param>
    /// <param name="element">指定添加的元素</param>
    public AddElementsOperation(Slide slide, Element element)
        : this(slide, new[] { element })
    {
    }

    /// <summary>
    /// Undo of an add removes the elements, and redo adds them back.
    /// </summary>
    protected override void OnUndo()
    {
        RemoveElements();
    }

    protected override void OnRedo()
    {
        AddElements();
    }
}
