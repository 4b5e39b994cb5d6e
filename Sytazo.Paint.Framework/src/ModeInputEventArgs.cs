/*
 * Carries device input to a mode, adding the hit-test provider and the original routed source.
 * Instances are built by the FromDeviceInput factory. For input that is already a mode argument,
 * it returns a shallow copy, which keeps the runtime type, drag data and provider. For other
 * input, it builds a new instance with a fresh ModeHitTestProvider. Slide and Element are read
 * through that provider, so they are resolved only when first accessed.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Windows.Input;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 表示一个指令输入事件，用于 <see cref="Framework.Mode"/>。
    /// </summary>
    public class ModeInputEventArgs : DeviceInputEventArgs, ICloneable
    {
        /// <summary>
        /// Backing field for the obsolete Source property; it is only written by its setter or by
        /// the obsolete constructor.
        /// </summary>
        private InputSource _source;
        /// <summary>
        /// May be null, and in that case both Slide and Element return null.
        /// </summary>
        private IModeHitTestProvider _hitTestProvider;

        /// <summary>
        /// 输入源，已过期的属性。已使用更具体的属性代替。
        /// </summary>
        [Obsolete("不要使用。此属性不符合 API 设计原则，可能在未来版本中被移除。")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public InputSource Source
        {
            get { return _source; }
            set { _source = value; }
        }

        /// <summary>
        /// 碰撞测试命中提供器。
        /// <remarks>
        /// 命中的页面和命中的对象一般由此提供。
        /// </remarks>
        /// </summary>
        [CanBeNull]
        public IModeHitTestProvider HitTestProvider
        {
            get { return _hitTestProvider; }
            set { _hitTestProvider = value; }
        }

        /// <summary>
        /// 命中的页面。
        /// </summary>
        public Slide Slide => HitTestProvider?.Slide;

        /// <summary>
        /// 命中的对象。
        /// </summary>
        [CanBeNull]
        public Element Element => HitTestProvider?.Element;

        /// <summary>
        /// 判定点命中的数据源。
        /// <remarks>
        /// 通常来自 <c>RoutedEventArgs</c> 的 <c>OriginalSource</c>。
        /// </remarks>
        /// </summary>
        public DependencyObject HittedSource { get; }

        /// <summary>
        /// 构造一个输入指令的新实例。
        /// </summary>
        /// <param name="id">设备输入编号。</param>
        /// <param name="position">设备输入坐标。</param>
        /// <param name="type">设备输入类型。</param>
        /// <param name="button">设备输入标记按键。</param>
        /// <param name="touchPoints">触摸点数据。</param>
        /// <param name="args">设备输入动作源。</param>
        [Obsolete("请使用 ModeInputEventArgs.FromDeviceInput 替代。")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ModeInputEventArgs(int id, Point position, DeviceType type, DeviceButton button,
            IEnumerable<StylusPoint> touchPoints, InputEventArgs args)
            : this(id, position, type, button, InputSource.Local, touchPoints, args)
        {
        }

        /// <summary>
        /// 构造一个输入指令的新实例。
        /// </summary>
        /// <param name="id">设备输入编号。</param>
        /// <param name="position">设备输入坐标。</param>
        /// <param name="type">设备输入类型。</param>
        /// <param name="button">设备输入标记按键。</param>
        /// <param name="source">设备输入来源。</param>
        /// <param name="touchPoints">触摸点数据。</param>
        /// <param name="args">设备输入动作源。</param>
        [Obsolete("请使用 ModeInputEventArgs.FromDeviceInput 替代。创建后，手动设置 Source 的值。")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ModeInputEventArgs(int id, Point position, DeviceType type, DeviceButton button, InputSource source,
            IEnumerable<StylusPoint> touchPoints, InputEventArgs args)
            : this(args, id, position, type, button, touchPoints)
        {
            // The protected constructor has already run here, so the source is stored on a fully
            // initialised instance.
            Source = source;
        }

        /// <summary>
        /// 构造一个输入指令的新实例。
        /// </summary>
        /// <param name="args">设备输入动作源。</param>
        /// <param name="id">设备输入编号。</param>
        /// <param name="position">设备输入坐标。</param>
        /// <param name="type">设备输入类型。</param>
        /// <param name="button">设备输入标记按键。</param>
        /// <param name="touchPoints">触摸点数据。</param>
        protected ModeInputEventArgs([CanBeNull] InputEventArgs args, int id, Point position, DeviceType type,
            DeviceButton button, IEnumerable<StylusPoint> touchPoints)
            : base(id, position, type, button, touchPoints, args)
        {
            // Null when args is null, is not a RoutedEventArgs, or has an OriginalSource that is
            // not a DependencyObject.
            HittedSource = (args as RoutedEventArgs)?.OriginalSource as DependencyObject;
        }

        object ICloneable.Clone()
        {
            // MemberwiseClone makes a shallow copy, so the clone shares the same HitTestProvider
            // and its cached Slide and Element.
            return MemberwiseClone();
        }

        /// <summary>
        /// 克隆此实例。
        /// </summary>
        /// <returns>克隆后的实例。</returns>
        public ModeInputEventArgs Clone()
        {
            // The copy keeps the runtime type, so cloning a drag argument yields a drag argument
            // with the same offsets.
            return (ModeInputEventArgs)MemberwiseClone();
        }

        /// <summary>
        /// 根据一个设备输入参数创建 <c>ModeInputEventArgs</c> 的新实例。
        /// </summary>
        /// <param name="e">一个设备输入参数。</param>
        /// <returns><c>ModeInputEventArgs</c> 的新实例。</returns>
        public static ModeInputEventArgs FromDeviceInput(DeviceInputEventArgs e)
        {
            // Existing mode arguments are copied rather than rebuilt, which reuses their hit-test
            // provider instead of creating a new one.
            if (e is ModeInputDragEventArgs dragEventArgs)
                return dragEventArgs.Clone();
            if (e is ModeInputEventArgs modeInputEventArgs)
                return modeInputEventArgs.Clone();
            // Plain device input gets a new provider built from OriginalSource, position and
            // device type. Its hit test runs only when Slide or Element is read.
            return new ModeInputEventArgs(e.OriginEventArgs, e.Id, e.Position, e.Type, e.Button,
                e.GetStylusPoints())
            {
                VirtualType = e.VirtualType,
                HitTestProvider = new ModeHitTestProvider((e.OriginEventArgs as RoutedEventArgs)?.OriginalSource as DependencyObject, e.Position, e.Type),
            };
        }
    }
}
