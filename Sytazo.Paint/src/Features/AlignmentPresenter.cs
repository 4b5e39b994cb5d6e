/*
 * Forms the base of every alignment presenter. The non-generic class holds the Settings and the
 * BoardPoint mapping that subclasses read, and it declares the internal Draw entry. The generic
 * class casts the data to its own type and hands it to OnRender. Settings and BoardPoint can only
 * be set internally, so the owner has to assign them before Draw for the pen and coordinates to be
 * right.
 */
using Sytazo.Paint.Features.Settings;
using Sytazo.Paint.Framework;
using System;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 对齐辅助线呈现器。
    /// </summary>
    public abstract class AlignmentPresenter
    {
        private AlignmentSettings _settings;
        /// <summary>
        /// The default mapping is the identity. If nothing else is assigned, data coordinates are
        /// drawn unchanged.
        /// </summary>
        private Func<double, double, Point> _boardPoint = ( x, y ) => new Point( x, y );

        /// <summary>
        /// 绘制对齐辅助线数据。
        /// </summary>
        internal abstract void Draw( DrawingContext dc, AlignmentData data );

        /// <summary>
        /// 获取或设置对齐辅助线配置项。
        /// </summary>
        protected internal AlignmentSettings Settings
        {
            get => _settings;
            internal set => _settings = value;
        }

        /// <summary>
        /// 获取或设置<see cref="Point"/>转为画布坐标的方法。
        /// </summary>
        protected internal Func<double, double, Point> BoardPoint
        {
            get => _boardPoint;
            internal set => _boardPoint = value;
        }
    }

    /// <summary>
    /// 对齐辅助线呈现器。
    /// </summary>
    /// <typeparam name="T">对齐辅助线类型。</typeparam>
    public abstract class AlignmentPresenter<T> : AlignmentPresenter
        where T : AlignmentData
    {
        /// <summary>
        /// 当需要绘制图像时由系统调用。
        /// </summary>
        protected abstract void OnRender( DrawingContext dc, T data );

        /// <summary>
        /// This method is sealed, so subclasses implement only OnRender. Data of any other type
        /// fails with InvalidCastException at the cast.
        /// </summary>
        internal sealed override void Draw( DrawingContext dc, AlignmentData data )
        {
            OnRender( dc, (T) data );
        }
    }
}
