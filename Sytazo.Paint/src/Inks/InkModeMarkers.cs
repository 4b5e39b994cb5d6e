namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 书写笔迹的模式
    /// </summary>
    public interface IPenMode
    {
    }

    /// <summary>
    /// 擦除的模式
    /// </summary>
    public interface IEraserMode
    {
    }

    /// <summary>
    /// 笔迹元素
    /// </summary>
    public interface IInk
    {
    }
}
