using System.Collections.Generic;
using System.Windows.Ink;
using System.Windows.Media;

namespace Sytazo.Paint.Shell
{
    /// <summary>
    /// 手写识别接口
    /// </summary>
    internal interface IRecognizerAdapter
    {
        /// <summary>
        /// 识别接口 只识别一个笔画的情况 内部会进行简单的异常处理
        /// </summary>
        /// <param name="pointsEnumerable">一个到多个笔画</param>
        /// <param name="language">语言</param>
        /// <returns>识别结果</returns>
        IEnumerable<string> GetRecognizationAlternates(IEnumerable<PointCollection> pointsEnumerable, string language);


        /// <summary>
        /// 识别接口 只识别一个笔画的情况 内部会进行简单的异常处理
        /// </summary>
        /// <param name="strokes">多个笔画集合</param>
        /// <param name="language">语言</param>
        IEnumerable<string> GetRecognizationAlternates(StrokeCollection strokes, string language);

        /// <summary>
        /// 识别接口 只识别一个笔画的情况 内部会进行简单的异常处理
        /// </summary>
        /// <param name="pointsEnumerable">一个到多个笔画</param>
        /// <param name="language">语言</param>
        /// <returns>识别结果</returns>
        string Recognize(IEnumerable<PointCollection> pointsEnumerable, string language);

        /// <summary>
        /// 识别接口 只识别一个笔画的情况 内部会进行简单的异常处理
        /// </summary>
        /// <param name="strokes">多个笔画集合</param>
        /// <param name="language">语言</param>
        string Recognize(StrokeCollection strokes, string language);
    }
}
