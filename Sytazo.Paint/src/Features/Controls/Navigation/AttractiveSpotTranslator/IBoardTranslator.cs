using System.Threading.Tasks;
using System.Windows;

namespace Sytazo.Paint.Features.Controls.Navigation.AttractiveSpotTranslator;
/// <summary>
///     可以用于将指定点平滑的滚动到 ViewPort 中点
/// </summary>
internal interface IBoardTranslator
{
    /// <summary>
    ///     将控件滚动到指定的位置
    /// </summary>
    Task Translate(Vector offset);
}
