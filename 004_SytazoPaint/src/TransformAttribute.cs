/*
 * Marks an element class, and its subclasses, with the transforms GetPermittedTransform reports
 * when the element does not implement IPermittedTransform.
 */
namespace Sytazo.Paint
{
    using System;

    /// <summary>
    /// 表示元素允许的变换方式。
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class TransformAttribute : Attribute
    {
        public TransformAttribute(PermittedTransforms permitted)
        {
            Permitted = permitted;
        }

        /// <summary>
        /// 允许的变换方式
        /// </summary>
        public PermittedTransforms Permitted { get; set; }
    }
}
