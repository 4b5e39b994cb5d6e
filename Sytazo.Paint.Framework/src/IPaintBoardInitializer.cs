/*
 * Runs setup against a given board.
 */
namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 白板初始化器。
    /// </summary>
    public interface IPaintBoardInitializer
    {
        void Initialize(Board board);
    }
}
