using System.Windows.Controls;

namespace Sytazo.Paint.Media
{

    /// <summary>
    /// 媒体栏工厂
    /// </summary>
    public interface IMediaBarFactory
    {

        /// <summary>
        /// 创建 <see cref="MediaBar"/>
        /// </summary>
        /// <param name="media">媒体文件</param>
        /// <returns>媒体栏</returns>
        ContentControl Create(IMedia media);
    }
}
