using System;
using System.Windows.Markup;

namespace Sytazo.Paint
{
    /// <summary>
    /// 用于返回 double 作为标记扩展。
    /// </summary>
    public class DoubleExtension : MarkupExtension
    {
        private readonly double _value;

        /// <summary>
        /// 初始化 DoubleExtension 类的新实例。
        /// </summary>
        /// <param name="value">要返回的值。</param>
        public DoubleExtension(double value)
        {
            _value = value;
        }

        #region 覆盖方法

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _value;
        }

        #endregion
    }
}
