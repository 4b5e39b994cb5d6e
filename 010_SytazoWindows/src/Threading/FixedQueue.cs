namespace Sytazo.Windows.Threading;

/// <summary>
/// 最多保存 <see cref="MaxCount" /> 个元素的先进先出队列；满时入队会丢弃最早的元素。
/// </summary>
public class FixedQueue<T> : IEnumerable<T>
{
    private readonly Queue<T> _queue;

    public FixedQueue(int maxCount)
    {
        if (maxCount <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(maxCount), "队列容量必须大于 0。");
        }

        MaxCount = maxCount;
        _queue = new Queue<T>(maxCount);
    }

    /// <summary>
    /// 获取队列的容量。
    /// </summary>
    public int MaxCount { get; }

    /// <summary>
    /// 获取队列中的元素个数。
    /// </summary>
    public int Count => _queue.Count;

    /// <summary>
    /// 把元素加入队尾；已满时先丢弃队首的元素。
    /// </summary>
    public void Enqueue(T item)
    {
        if (_queue.Count == MaxCount)
        {
            _queue.Dequeue();
        }

        _queue.Enqueue(item);
    }

    /// <summary>
    /// 移除并返回队首（最早）的元素。
    /// </summary>
    public T Dequeue() => _queue.Dequeue();

    /// <summary>
    /// 返回队首（最早）的元素。
    /// </summary>
    public T Peek() => _queue.Peek();

    public void Clear() => _queue.Clear();

    public IEnumerator<T> GetEnumerator() => _queue.GetEnumerator();

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
}
