/*
 * Initializer with two entry points, one without a board and one with a board.
 */
using JetBrains.Annotations;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 白板初始化器。
    /// </summary>
    public interface IPaintInitializer
    {
        void Initialize();

        void Initialize(Board board);
    }
}
