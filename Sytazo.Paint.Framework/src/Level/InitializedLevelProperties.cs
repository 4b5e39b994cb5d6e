/*
 * Holds the insertion strategy and the optional reference element used when an element's level is
 * first set up. The constructor requires a non-null target for Before and After. The two static
 * shortcuts only call it with a fixed strategy. Both values are fixed at construction, because
 * InsertAction has a private setter.
 */
using System;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Framework.Level;

/// <summary>
/// 初始化某个元素的层级属性时提供的附加参数
/// </summary>
public class InitializedLevelProperties
{
    private readonly ILevelElement _targetElement;
    private InsertAction _insertAction;

    /// <summary>
    /// 创建一个层级操作附加参数实例
    /// </summary>
    /// <param name="targetElement">
    /// 目标相对元素，目标元素参数在插入策略为插入于元素上一层或下一层的时候需要提供
    /// </param>
    /// <param name="insertAction">插入策略</param>
    /// <exception cref="System.ArgumentException">当插入于元素上一层或下一层但未提供目标元素时引发</exception>
    public InitializedLevelProperties(ILevelElement targetElement, InsertAction insertAction)
    {
        // Only Before and After are checked, so any other strategy accepts a null target and
        // stores it unchanged.
        if (insertAction is InsertAction.Before or InsertAction.After)
        {
            if (targetElement == null)
            {
                // The message names the side from the strategy: Before gives the "下" (below)
                // wording and After the "上" (above) wording, matching the AddBefore and AddAfter
                // summaries.
                throw new ArgumentException($"在设置相对一个元素的{(insertAction == InsertAction.Before ? "下" : "上")}一层的时候，相对的元素不能是空");
            }
        }
        _targetElement = targetElement;
        InsertAction = insertAction;
    }

    /// <summary>快捷方式，创建目标之上的层级构造属性</summary>
    public static InitializedLevelProperties AddAfter(ILevelElement targetElement)
    {
        return new InitializedLevelProperties(targetElement, InsertAction.After);
    }

    /// <summary>快捷方式，创建目标之下的层级构造属性</summary>
    public static InitializedLevelProperties AddBefore(ILevelElement targetLevelInfo)
    {
        return new InitializedLevelProperties(targetLevelInfo, InsertAction.Before);
    }

    /// <summary>
    /// 获取相对的层级信息
    /// </summary>
    public ILevelElement TargetElement => _targetElement;

    /// <summary>
    /// 获取插入方式
    /// </summary>
    public InsertAction InsertAction
    {
        get => _insertAction;
        private set => _insertAction = value;
    }
}
