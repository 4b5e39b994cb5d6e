using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// <see cref="IInk"/>代表一个黑板上的墨迹。与<see cref="IPicture"/>
    /// 类似，设计<see cref="IInk"/>的目的是为了封装<see cref="IAggregateInk"/>
    /// 以便黑板系统中其它对象进行访问。
    /// </summary>
    /// <seealso cref="IAggregateInk"/>
    public interface IInk : IElement, IForegroundColor, IThickness
    {
        /// <summary>
        /// The stroke's points; Transform maps these points into element coordinates.
        /// </summary>
        IEnumerable<Point> Points { get; }
    }
}
