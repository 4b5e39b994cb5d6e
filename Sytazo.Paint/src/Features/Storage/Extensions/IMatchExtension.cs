using Sytazo.Storage;

namespace Sytazo.Paint.Features.Storage.Extensions
{
    /// <summary>
    /// 检查存储信息是否匹配
    /// </summary>
    public interface IMatchExtension
    {
        /// <summary>
        /// 指定存储信息是否支持
        /// </summary>
        /// <param name="saveInfo">存储信息</param>
        /// <returns>返回 true 支持</returns>
        bool IsMatch(Sytazo.Storage.SaveInfo saveInfo);
    }
}
