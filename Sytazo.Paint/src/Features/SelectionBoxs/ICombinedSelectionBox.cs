using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.SelectionBoxs;
namespace Sytazo.Paint.Features.SelectionBoxs;
/// <summary>
/// A selection box that combines several elements and can update its bound box from transform
/// parameters, or refresh it when parent and child elements change size together.
/// </summary>
public interface ICombinedSelectionBox : ISelectionBox
{
    /// <summary>
    /// 组合边框 boundBox 更新
    /// </summary>
    /// <param name="transformParams"></param>
    void Update(TransformParams transformParams);

    /// <summary>
    /// 组合边框 boundBox 刷新（情景：互为父子的元素，利用父子元素连锁改变元素大小）
    /// </summary>
    void Update();
}
