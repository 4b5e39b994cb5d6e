/*
 * Wraps the hard-pen board writing mode so that each stylus point's pressure factor is rewritten
 * by a converter before live rendering. The converter comes from one of three constructors: the
 * subclass itself, a wrapped delegate, or a supplied interface instance. GetDynamicRenderer builds
 * a renderer whose tip builder passes each incoming point through the mode's private Converter.
 * The tip builder then queues the converted points and hands them out in overlapping slices.
 * Finished strokes are turned into Ink elements by StrokeSynchronizerToElement.
 */
using Sytazo.Paint.Framework ;
using System ;
using System.Linq ;
using System.Windows.Input ;
using System.Windows.Input.StylusPlugIns ;

namespace Sytazo.Paint.Inks.HighPrecision.Inking ;

/// <summary>
/// 动态书写压力类型的高精度书写模式类，可用于继承，也可设置字段来自定义书写模式类。
/// </summary>
public class DynamicPressureFactorInputFromBoardWritingMode : HardPenInputFromBoardWritingMode
{
    /// <summary>
    /// Set once by whichever constructor ran, and read through Converter by the tip builder for
    /// every added point.
    /// </summary>
    private readonly IDynamicPressureFactorConverter converter ;

    /// <summary>
    /// 构造 <see cref="DynamicPressureFactorInputFromBoardWritingMode"/> 类的新实例。
    /// <para>用于继承 <see cref="DynamicPressureFactorInputFromBoardWritingMode"/> 类，并在实现 
    /// <see cref="IDynamicPressureFactorConverter"/> 接口继承类使用。</para>
    /// </summary>
    /// <exception cref="InvalidOperationException">
    /// 当前类型没有实现 <see cref="IDynamicPressureFactorConverter"/> 接口。
    /// </exception>
    protected DynamicPressureFactorInputFromBoardWritingMode ( )
    {
        // The pattern check runs on the most-derived object, so a subclass passes only if it
        // implements the interface itself. The instance then acts as its own converter.
        if ( this is not IDynamicPressureFactorConverter c ) {
            throw new InvalidOperationException($"默认继承类需要继承 {nameof(IDynamicPressureFactorConverter)} 接口才能使用此构造函数") ;
        }

        converter = c ;
    }

    /// <summary>
    /// 构造 <see cref="DynamicPressureFactorInputFromBoardWritingMode"/> 类的实例，
    /// 当前类使用方法参数, <paramref name="converter"/> 进行动态转换。
    /// </summary>
    /// <param name="converter">简单转换设置的压力因数。</param>
    public DynamicPressureFactorInputFromBoardWritingMode ( PressureFactorConverter converter ) =>
        this.converter = new DelegateDynamicPressureFactorConverter(converter) ;

    /// <summary>
    /// 构造 <see cref="DynamicPressureFactorInputFromBoardWritingMode"/> 类的实例，
    /// 当前类使用方法参数, <see cref="IDynamicPressureFactorConverter"/>
    /// 转换进行动态转换。
    /// </summary>
    /// <param name="converter">动态转换设置的压力因数。</param>
    public DynamicPressureFactorInputFromBoardWritingMode ( IDynamicPressureFactorConverter converter ) =>
        this.converter = converter ;
    
    /// <summary>
    /// 简单转换设置的压力因数的委托。
    /// </summary>
    public delegate float PressureFactorConverter(float originPressureFactor) ;

    protected override HardPenInputFromBoardDynamicRenderer GetDynamicRenderer ( InkCanvas inkCanvas ) =>
        new DynamicPressureFactorDynamicRenderer(inkCanvas , this) ;

    /// <summary>
    /// Returns null when the synchronizer's point collection is null or empty, so an empty stroke
    /// yields no element. The drawing attributes are cloned so the new Ink does not share the
    /// synchronizer's instance.
    /// </summary>
    protected override Element StrokeSynchronizerToElement ( InkSynchronizer.StrokeSynchronizer synchronizer )
    {
        var stylusPoints = synchronizer.StylusPointCollection ;
        if ( stylusPoints is null || stylusPoints.Any() is false ) {
            return null ;
        }

        var drawingAttributes = synchronizer.DrawingAttributes.Clone() ;
        return new Ink(new CombinedStroke(stylusPoints , drawingAttributes)) ;
    }
    
    /// <summary>
    /// 动态书写压力类型的高精度笔类型的动态墨迹绘制渲染器。
    /// </summary>
    protected class DynamicPressureFactorDynamicRenderer : HardPenInputFromBoardDynamicRenderer
    {
        private readonly DynamicPressureFactorInputFromBoardWritingMode dynamicForceInkMode ;

        public DynamicPressureFactorDynamicRenderer ( InkCanvas inkCanvas ,
            DynamicPressureFactorInputFromBoardWritingMode softPenMode ) :
            base(inkCanvas) =>
            dynamicForceInkMode = softPenMode ;

        /// <summary>
        /// Each call builds a new tip builder with its own point queue; builders share only the
        /// mode's converter.
        /// </summary>
        public override InkStrokeTipBuilder GetInkStrokeTipBuilder ( ) =>
            new DynamicPressureFactorInkStrokeTipBuilder(dynamicForceInkMode) ;

        /// <summary>
        /// 动态书写压力类型的高精度笔类型的动态墨迹笔尖构建类。
        /// </summary>
        protected class DynamicPressureFactorInkStrokeTipBuilder : InkStrokeTipBuilder
        {
            private readonly DynamicPressureFactorInputFromBoardWritingMode softInputFromBoardWritingMode ;
            /// <summary>
            /// Created on the first read of StrokeTipCollection, then returned again on every later
            /// read.
            /// </summary>
            private          StylusPointCollection                          stylusPointCollection ;
            /// <summary>
            /// Created by the first AddPoint with capacity 18. Until then it is null, which
            /// StrokeTipCollection and Redraw treat as empty.
            /// </summary>
            private          StylusPointQueue                               stylusPoints ;

            public DynamicPressureFactorInkStrokeTipBuilder ( DynamicPressureFactorInputFromBoardWritingMode
                softInputFromBoardWritingMode )
                { this.softInputFromBoardWritingMode = softInputFromBoardWritingMode ; }

            public override StylusPointCollection AddPoint ( StylusPoint        stylusPoint ,
                int                                                             timestamp = -1 )
            {
                // StylusPoint is a struct, so this changes the local copy that is then queued. The
                // converter's result must lie in 0 to 1, because WPF's PressureFactor setter
                // rejects values outside that range.
                stylusPoint.PressureFactor = softInputFromBoardWritingMode.Converter
                   .ConvertPressureFactor(stylusPoint.PressureFactor) ;
                // The first point only starts the queue and produces no output.
                if ( stylusPoints is null ) {
                    stylusPoints = new StylusPointQueue(18) ;
                    stylusPoints.Enqueue(stylusPoint) ;
                    return null ;
                }

                StylusPointCollection c = null ;
                // Once 16 points are waiting, the oldest 8 are emitted plus the next one, which is
                // read without dequeuing so that consecutive slices share an endpoint. Example:
                // after points 1 to 16 are queued, point 17 returns 1 to 9 and leaves 9 to 17
                // queued; the queue reaches 16 again at point 24, and point 25 returns 9 to 17.
                if ( stylusPoints.Count == 16 ) {
                    c = new StylusPointCollection(stylusPoint.Description) ;
                    for ( var i = 0 ; i < 8 ; i++ ) {
                        c.Add(stylusPoints.Dequeue()) ;
                    }

                    c.Add(stylusPoints[0]) ;
                }

                stylusPoints.Enqueue(stylusPoint) ;
                return c ;
            }

            public override StylusPointCollection StrokeTipCollection {
                get {
                    if ( stylusPoints is null || stylusPoints.Count == 0 ) {
                        return null ;
                    }

                    // The collection takes its description from the oldest queued point. The same
                    // instance is returned by every call, with the queued points copied into it.
                    stylusPointCollection ??= new StylusPointCollection(stylusPoints[0].Description , 18) ;
                    var c = stylusPointCollection ;
                    stylusPoints.CopyToStylusPointCollection(c) ;
                    return c ;
                }
            }

            public override void Redraw ( )
            {
                // Skips the base redraw until at least one point has been queued.
                if ( stylusPoints is null || stylusPoints.Count == 0 ) {
                    return ;
                }

                base.Redraw() ;
            }
        }
    }

    /// <summary>
    /// Private, but the nested tip builder can reach it and reads it for every point.
    /// </summary>
    private IDynamicPressureFactorConverter Converter => converter ;

    #region 委托事件 PressureFactorConverter 的默认实现。

    /// <summary>
    /// Adapts the PressureFactorConverter delegate to the interface, so the delegate constructor
    /// shares the same call path as the other two.
    /// </summary>
    private class DelegateDynamicPressureFactorConverter : IDynamicPressureFactorConverter
    {
        private readonly PressureFactorConverter converter ;

        public DelegateDynamicPressureFactorConverter ( PressureFactorConverter converter ) => this.converter = converter ;

        public float ConvertPressureFactor ( float originPressureFactor ) => Converter(originPressureFactor) ;

        private PressureFactorConverter Converter => converter ;
    }

    #endregion
}
