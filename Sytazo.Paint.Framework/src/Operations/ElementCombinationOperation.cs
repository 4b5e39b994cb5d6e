/*
 * Combination of element-level operations that remembers its slide by id and accepts an injected
 * board. Every constructor passes the list to the base, stores the slide id and, in debug builds,
 * runs an AllAny check for SlideOperationBase items, throwing ArgumentException when it matches.
 * GetSlide resolves the slide through OperationExtensions when called.
 */
using System;
using System.Collections.Generic;
using Sytazo.ComponentModel;
using Sytazo.Documents;
using Linq;

namespace Sytazo.Paint.Framework.Operations;

/// <summary>
/// 组合多个元素的撤销重做
/// </summary>
public class ElementCombinationOperation : CombinationOperation, IElementOperationBase, ISlideOperationBase, IInjectBoardOperation
{
    /// <summary>
    /// Set only through the explicit IInjectBoardOperation.Board, which
    /// BoardInjectUndoRedoInsertFilter assigns on insert.
    /// </summary>
    private Board? _board;// 不要删除 _board
    private readonly string _slideId;

    public ElementCombinationOperation(IList<IOperation> operations, string slideId) 
        : base(operations)
    {
        _slideId = slideId;
        VerifyOperationList(operations);
    }



    /// <summary>
    /// Only the slide's id is kept, not the Slide instance.
    /// </summary>
    public ElementCombinationOperation(Slide slide, IList<IOperation> operations)
        : base(operations)
    {
        _slideId = slide.Id;
        VerifyOperationList(operations);
    }

    public ElementCombinationOperation(string slideId, IList<IOperation> operations) 
        : base(operations)
    {
        _slideId = slideId;
        VerifyOperationList(operations);
    }

    public ElementCombinationOperation(string slideId, params IOperation[] operations) 
        : base(operations)
    {
        _slideId = slideId;
        VerifyOperationList(operations);
    }

    public ElementCombinationOperation(Slide slide, params IOperation[] operations)
        : base(operations)
    {
        _slideId = slide.Id;
        VerifyOperationList(operations);
    }


    private void VerifyOperationList(IEnumerable<IOperation> operations)
    {
        #region IfDebug

        if (DebuggingProperties.IsDebug)
        {

            if (operations
                .AllAny(operation => operation is SlideOperationBase))
                throw new ArgumentException("传入的撤销重做全部是页面撤销重做，请将页面撤销重做放在 SlidesCombinationOperation 类");
        }
        #endregion
    }
    #region IInjectable


    /// <summary>
    /// Explicit implementation: reachable only through the interface, as the injecting filter uses
    /// it.
    /// </summary>
    Board? IInjectBoardOperation.Board
    {
        get => _board;
        set => _board = value;
    }

    #endregion


    /// <summary>
    /// 获取创建此操作时与此操作相关联的页面的唯一标识符。
    /// </summary>
    public string SlideId => _slideId;

    /// <summary>
    /// 获取创建此操作时与此操作相关联的页面的实例(如果页面弃用那么获取到的值会无效)。
    /// </summary>
    /// <returns>与此操作相关联的页面。</returns>
    public Slide? GetSlide() =>
        OperationExtensions.GetOperationSlide(this);
}
