/*
 * Keeps a registry of part adapters keyed by each adapter's runtime class. A WPF attached property
 * lets code holding any DependencyObject reach a shared manager. Add rejects null and a second
 * adapter of the same class. A lookup filters the registered adapters by the requested interface T
 * and returns the first one whose ElementType equals the element's exact runtime type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Framework.Partial;

public class ElementPartAdapterManager
{
    #region Attached Properties

    /// <summary>标识 <see cref="ElementPartAdapterManager"/> 依赖属性</summary>
    public static readonly DependencyProperty ElementPartAdapterManagerProperty
          = DependencyProperty.RegisterAttached(
          nameof(ElementPartAdapterManager),
          typeof(ElementPartAdapterManager), typeof(ElementPartAdapterManager),
          new PropertyMetadata(null));

    /// <summary>设置 <see cref="ElementPartAdapterManagerProperty"/> 的值</summary>
    public static void SetElementPartAdapterManager(DependencyObject element, ElementPartAdapterManager value)
    {
        element.SetValue(ElementPartAdapterManagerProperty, value);
    }

    /// <summary>获取 <see cref="ElementPartAdapterManagerProperty"/> 的值</summary>
    public static ElementPartAdapterManager GetElementPartAdapterManager(DependencyObject element)
    {
        return (ElementPartAdapterManager)element.GetValue(ElementPartAdapterManagerProperty);
    }

    #endregion

    /// <summary>
    /// The key is the adapter's own class, not its ElementType. Two different adapter classes for
    /// one element type can therefore both be stored, and a lookup returns whichever the dictionary
    /// enumerates first.
    /// </summary>
    private readonly Dictionary<Type, IElementPartialAdapter> _elementPartialAdapterDictionary = new();

    public void Add([NotNull]IElementPartialAdapter elementPartialAdapter)
    {
        if (elementPartialAdapter == null) { throw new ArgumentNullException(nameof(elementPartialAdapter)); }
        var adapterType = elementPartialAdapter.GetType();
        // A duplicate class throws instead of replacing the adapter already registered.
        if (_elementPartialAdapterDictionary.ContainsKey(adapterType))
        {
            throw new InvalidOperationException("相同的适配性只能添加一个");
        }
        _elementPartialAdapterDictionary.Add(adapterType, elementPartialAdapter);
    }

    /// <summary>
    /// 把元素接口转换为指定的适配器接口
    /// </summary>
    /// <param name="element">元素</param>
    /// <typeparam name="T">适配器类型</typeparam>
    /// <returns></returns>
    [CanBeNull]
    public T GetAdapterByElementType<T>([NotNull] Element element) where T : IElementPartialAdapter
    {
        if (element == null) { throw new ArgumentNullException(nameof(element)); }
        foreach (var item in _elementPartialAdapterDictionary.Values.OfType<T>())
        {
            // This is an exact type comparison, so an adapter declared for a base element type
            // never matches a derived element. If nothing matches, the method returns default,
            // which is null for reference types.
            if (item.ElementType == element.GetType())
            {
                return item;
            }
        }
        return default;
    }
}
