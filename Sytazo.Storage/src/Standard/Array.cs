/*
 * Stores lists of storable values as a node whose children are the items' own nodes, and converts
 * WPF point, stylus-point and TimeSpan collections to and from such lists. ArrayType<T> does the
 * encoding work: Deparse nests and renames each item's node, and Parse builds a fresh T for each
 * child node. The derived arrays only add implicit conversions that cast each element between the
 * WPF or System type and the storable type of the same name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;

namespace Sytazo.Storage.Standard;

/// <summary>
///     StorableValue 数组类型
/// </summary>
public abstract class ArrayType : IStorableType
{
    /// <summary>
    ///     将存储对象编码为节点信息
    /// </summary>
    public abstract StorableNode Deparse();

    /// <summary>
    ///     从存储节点解码为存储对象
    /// </summary>
    public abstract void Parse(StorableNode node);
}

/// <summary>
///     Storable 类型数组
/// </summary>
public class ArrayType<T> : ArrayType where T : IStorableType, new()
{
    public ArrayType()
    {
        Items = new List<T>();
    }

    public ArrayType(IEnumerable<T> items)
    {
        // Copies the sequence into a new list, so later changes to the source collection do not
        // reach Items.
        Items = items.Select(i => i).ToList();
    }

    /// <summary>
    ///     项
    /// </summary>
    public IList<T> Items { get; }

    /// <summary>
    ///     项数量
    /// </summary>
    public int Count => Items.Count;

    /// <summary>
    ///     获取指定索引位置的项
    /// </summary>
    /// <param name="index">索引</param>
    /// <returns>索引对应的项</returns>
    public T this[int index] => Items[index];

    public override StorableNode Deparse()
    {
        // The array node itself has an empty name. Each child is renamed to T's class name, such
        // as Point, whatever name the item's own Deparse gave it.
        var node = new StorableNode(string.Empty);

        foreach (var item in Items)
        {
            var child = item.Deparse();

            child.Name = typeof(T).Name;
            node.AddChild(child);
        }

        return node;
    }

    public override void Parse(StorableNode node)
    {
        // Parsed items are appended without clearing, so parsing into a non-empty array keeps the
        // earlier items ahead of the new ones. Child names are not checked.
        foreach (var child in node.Children)
        {
            var instance = new T();
            instance.Parse(child);
            Items.Add(instance);
        }
    }
}

/// <summary>
///     Point数组
/// </summary>
public class PointArray : ArrayType<Point>
{
    public PointArray()
    {
    }

    public PointArray(IEnumerable<Point> items) : base(items)
    {
    }

    public static implicit operator PointArray(List<System.Windows.Point> points)
    {
        return new PointArray(points.Select(p => (Point)p));
    }

    public static implicit operator PointArray(PointCollection points)
    {
        return new PointArray(points.Select(p => (Point)p));
    }

    public static implicit operator List<System.Windows.Point>(PointArray points)
    {
        return points.Items.Select(p => (System.Windows.Point)p).ToList();
    }

    public static implicit operator PointCollection(PointArray points)
    {
        // A null array converts to an empty PointCollection rather than to null.
        return points != null
            ? new PointCollection(points.Items.Select(p => (System.Windows.Point)p))
            : new PointCollection();
    }
}

/// <summary>
///     StylusPoint数组
/// </summary>
public class StylusPointArray : ArrayType<StylusPoint>
{
    public StylusPointArray()
    {
    }

    public StylusPointArray(IEnumerable<StylusPoint> items) : base(items)
    {
    }

    public static implicit operator StylusPointArray(StylusPointCollection points)
    {
        return new StylusPointArray(points.Select(p => (StylusPoint)p));
    }

    public static implicit operator StylusPointCollection(StylusPointArray points)
    {
        // As with PointArray, a null array converts to an empty StylusPointCollection.
        return points != null
            ? new StylusPointCollection(points.Items.Select(p => (System.Windows.Input.StylusPoint)p))
            : new StylusPointCollection();
    }
}

public class TimeSpanArray : ArrayType<TimeSpan>
{
    public TimeSpanArray()
    {
    }

    public TimeSpanArray(IEnumerable<TimeSpan> items) : base(items)
    {
    }

    public static implicit operator TimeSpanArray(List<System.TimeSpan> timeSpans)
    {
        // TimeSpan here is the storable type in this namespace, and each System.TimeSpan is cast
        // to it element by element.
        return new TimeSpanArray(timeSpans.Select(p => (TimeSpan)p));
    }

    public static implicit operator List<System.TimeSpan>(TimeSpanArray timeSpans)
    {
        return timeSpans.Items.Select(p => (System.TimeSpan)p).ToList();
    }
}
