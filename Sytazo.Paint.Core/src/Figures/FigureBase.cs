/*
 * Base for drawable shapes built on a WPF Shape. It fixes default stroke settings, exposes the
 * stroke as ForegroundColor and Thickness, and blocks direct use of Stroke, StrokeThickness and
 * Fill through this type. Drawing goes through DragDraw, which calls the subclass's
 * OnDraggingDrawing and then requests a repaint. Bounds and selection are computed from
 * DefiningGeometry, and saving and loading handle extensions, thickness and colour, which
 * subclasses extend.
 */
using System;
using Sytazo.Paint.Core_.Interfaces_;
using Sytazo.Paint.Extensions;
using Sytazo.Windows.Controls;
using Sytazo.Windows.Storage;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Sytazo.Paint.Figures
{
    /// <summary>
    /// 图形的基类
    /// </summary>
    public abstract class FigureBase : Shape, IFigure, IElement, IExtensible<IElement>, ISavable, IForegroundColor,
        IThickness, ICustomBoundsElement, ICustomHitTestElement, IElementSelected
    {
        /// <summary>
        /// These messages are shared by the Obsolete attributes and by the exceptions thrown from
        /// the hidden members below.
        /// </summary>
        private const string StrokeThicknessError = "请使用 Thickness 属性";
        private const string StrokeError = "请使用 Foreground 属性";
        private const string FillError = "请使用 Background 属性 (如果此图形类型实现了 IBackgroundColor接口)";

        /// <summary>
        /// 提供拖拽绘制该图形的函数。每次鼠标拖拽会触发函数，直到鼠标抬起。
        /// </summary>
        /// <param name="startPoint">起始点</param>
        /// <param name="endPoint">结束点</param>
        protected abstract void OnDraggingDrawing(SlidePoint startPoint, SlidePoint endPoint);

        /// <summary>
        /// 获取自定义的用于查找被命中的对象的输入点。
        /// </summary>
        /// <param name="relativeTo">提供坐标基础的输入点。</param>
        /// <returns>提供给自定义对象查找被命中对象的输入点。</returns>
        public abstract IEnumerable<SlidePoint> GetCustomizedHitTestPoints(UIElement relativeTo);

        #region 构造函数与字段

        /// <summary>
        /// 图形基类
        /// </summary>
        protected FigureBase()
        {
            // The collection is created here with this figure as its owner and only set here, so
            // serialization always finds it.
            Extensions = new ExtensionCollection<IElement>(this);

            // The base. prefix is required because this class hides these members with throwing
            // versions. The defaults match the fallbacks used in SetObjectData: thickness 1 and
            // black.
            base.Fill = Brushes.Transparent;
            base.StrokeThickness = 1.0;
            base.Stroke = Brushes.Black;
            StrokeLineJoin = PenLineJoin.Miter;
            StrokeStartLineCap = StrokeEndLineCap = PenLineCap.Round;
        }

        #endregion

        #region 属性

        /// <summary>
        /// 图形的前景色（描边颜色）
        /// </summary>
        public Color ForegroundColor
        {
            // This assumes Stroke holds a SolidColorBrush, which the constructor and this setter
            // both store. Any other brush set through a Shape reference would make the cast fail.
            get { return ((SolidColorBrush) base.Stroke).Color; }
            set { base.Stroke = new SolidColorBrush(value); }
        }

        /// <summary>
        /// 图形的厚度
        /// </summary>
        public double Thickness
        {
            get { return base.StrokeThickness; }
            set { base.StrokeThickness = value; }
        }

        /// <summary>
        /// 获取扩展集合。
        /// </summary>
        public ExtensionCollection<IElement> Extensions { get; private set; }

        #endregion

        #region 重写的字段。使用此属性是错误的。

        /// <summary>
        /// 已过时，请使用 Thickness 属性。
        /// </summary>
        [Obsolete(StrokeThicknessError, true)]
        public new double StrokeThickness
        {
            // Obsolete with error set to true turns any use through a FigureBase-typed reference
            // into a compile error. The throw covers only late-bound access, and a Shape-typed
            // reference still reaches the real property.
            get { throw new NotSupportedException(StrokeThicknessError); }
            set { throw new NotSupportedException(StrokeThicknessError); }
        }

        /// <summary>
        /// 已过时，请使用 Foreground 属性。
        /// </summary>
        [Obsolete(StrokeError, true)]
        public new double Stroke
        {
            get { throw new NotSupportedException(StrokeError); }
            set { throw new NotSupportedException(StrokeError); }
        }

        /// <summary>
        /// 已过时，请使用 Background 属性(如果此图形类型实现了 IBackgroundColor接口)。
        /// </summary>
        [Obsolete(FillError, true)]
        public new double Fill
        {
            get { throw new NotSupportedException(FillError); }
            set { throw new NotSupportedException(FillError); }
        }

        #endregion

        #region 变换

        /// <summary>
        /// 变换元素
        /// </summary>
        /// <param name="delta">变换变量</param>
        public void Transform(TransformDelta delta)
        {
            // Routes into the virtual matrix overload. The base version does nothing, so figures
            // that don't override it ignore transforms.
            Transform(delta.ToMatrix());
        }

        /// <summary>
        /// 变换元素
        /// </summary>
        /// <param name="matrix">变换矩阵</param>
        public virtual void Transform(Matrix matrix)
        {
        }

        #endregion

        #region 边界

        /// <summary>
        /// 获取用来判断对象是否被框选入的框选区域
        /// </summary>
        /// <param name="relativeTo">获取到相对此对象的包围矩形区域</param>
        /// <returns>返回该对象自定义的操作区域</returns>
        public virtual SlideRect GetCustomizedBounds(IInputElement relativeTo)
        {
            // The pen has no brush but carries Thickness, so the bounds include the stroke width.
            // relativeTo is not used here.
            return (SlideRect) DefiningGeometry.GetRenderBounds(new Pen(null, Thickness));
        }

        /// <summary>
        /// 确认点击位置是否命中该元素.
        /// </summary>
        /// <param name="slidePoint">点击位置.</param>
        /// <returns>如果点击位置命中该区域, 则返回true; 否则返回false.</returns>
        public virtual bool IsElementSelected(SlidePoint slidePoint)
        {
            const double ToleranceInSelect = 15;
            var selected = false;

            if (DefiningGeometry != null)
            {
                // The Thickness-based value is passed to FillContains as an absolute tolerance;
                // with Thickness 4 it is 2 + 15 = 17. Without a geometry the result stays false.
                selected = DefiningGeometry.FillContains(slidePoint,
                    this.Thickness/2 + ToleranceInSelect, ToleranceType.Absolute);
            }
            return selected;
        }

        #endregion

        #region 序列化相关

        /// <summary>
        /// 获取该对象的序列化信息。
        /// </summary>
        /// <returns>该对象的序列化信息。</returns>
        public virtual SaveInfo GetObjectData()
        {
            // Subclasses call this first and then add their own values to the returned info.
            var info = this.New();

            info.SaveExtensions(Extensions);
            info.SetThickness(Thickness);
            info.SetForegroundColor(ForegroundColor);

            return info;
        }

        /// <summary>
        /// 根据序列化信息设置属性。
        /// </summary>
        /// <param name="info">序列化信息。</param>
        public virtual void SetObjectData(SaveInfo info)
        {
            // Missing values fall back to thickness 1 and black, the same defaults the constructor
            // sets.
            info.LoadExtensions(Extensions);

            Thickness = info.GetThickness(1d);
            ForegroundColor = info.GetForegroundColor(Colors.Black);
        }

        #endregion

        #region 拖画图形 - DragDraw 与 OnDraggingDrawing 函数

        /// <summary>
        /// 拖拽绘制该图形。当拖拽鼠标时会触发该函数，直到抬起为止。
        /// </summary>
        /// <param name="startPoint">起始点</param>
        /// <param name="endPoint">结束点</param>
        public void DragDraw(SlidePoint startPoint, SlidePoint endPoint)
        {
            OnDraggingDrawing(startPoint, endPoint);
            // The subclass only changes its data, so InvalidateVisual is what makes WPF render the
            // new shape.
            this.InvalidateVisual();
        }

        #endregion
    }
}
