/*
 * Holds at most one value per element per type. Values are keyed first by element and then by the
 * generic argument T, not by the runtime type of the value. For example, Set<object>(e, "a")
 * followed by Get<string>(e) returns null, because the two keys differ.
 */
namespace Sytazo.Paint.Features.Elements;

using System;
using System.Collections.Generic;
using Sytazo.Paint.Framework;

internal class ParamsSet
{
    private Dictionary<Element, Dictionary<Type, object>> _paramsMap =
        new Dictionary<Element, Dictionary<Type, object>>();

    /// <summary>
    /// Returns null when either the element or the type key is absent.
    /// </summary>
    public T? Get<T>(Element element) where T : class
    {
        var type = typeof(T);
        if (_paramsMap.ContainsKey(element))
        {
            if (_paramsMap[element].ContainsKey(type))
            {
                return (T)_paramsMap[element][type];
            }
        }

        return default(T);
    }

    /// <summary>
    /// Creates the element's inner dictionary on first use and overwrites any existing value of the
    /// same type.
    /// </summary>
    public void Set<T>(Element element, T value)
    {
        var type = typeof(T);
        if (!_paramsMap.ContainsKey(element))
        {
            var dic = new Dictionary<Type, object>();
            _paramsMap.Add(element, dic);
            dic.Add(type, value);
        }
        else
        {
            if (_paramsMap[element].ContainsKey(type))
            {
                _paramsMap[element][type] = value;
            }
            else
            {
                _paramsMap[element].Add(type, value);
            }
        }
    }

    /// <summary>
    /// Drops only that type's entry; the element keeps its inner dictionary even when it ends up
    /// empty.
    /// </summary>
    public void Remove<T>(Element element)
    {
        if (_paramsMap.ContainsKey(element))
        {
            _paramsMap[element].Remove(typeof(T));
        }
    }
}
