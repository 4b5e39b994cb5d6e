/*
 * Attribute that fixes the transforms permitted for a class and its subclasses;
 * GetPermittedTransform reads it by reflection only for elements that do not implement
 * IPermittedTransform.
 */
using System;

namespace Sytazo.Paint.Framework
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    [Obsolete("通过特性的方式性能比较差，请使用 IPermittedTransform 接口代替")]
    public class TransformAttribute : Attribute
    {
        public PermittedTransforms Permitted
        {
            get { return this.permitted; }
            set { this.permitted = value; }
        }

        public TransformAttribute(PermittedTransforms permitted)
        {
            this.Permitted = permitted;
        }

        private PermittedTransforms permitted;
    }
}
