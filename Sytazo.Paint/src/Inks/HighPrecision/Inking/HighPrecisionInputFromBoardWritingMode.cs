/*
 * A writing mode that turns each synchronized stroke into a HighPrecisionInkElement and supplies a
 * dynamic renderer that draws live ink with the same kind of InkStrokeRender. OnSwitchOn reads the
 * board's HighPrecisionWritingModeBoardSettings, which decide whether per-point details are
 * recorded and which render settings finished ink uses. The nested renderer feeds every down, move
 * and up batch into the mode's WritingInkRecorder when recording is on. When a stroke is
 * synchronized, the details for its stylus device are fetched onto the CombinedStroke. Live
 * strokes and stroke tips draw through nested visuals that call RenderInk.
 */
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Inks.HighPrecision.Elements;
using Sytazo.Paint.Inks.PointToGeometry;
using Sytazo.Paint.Inks.Visual_;
using Sytazo.Paint.Settings;
using Board = Sytazo.Paint.Framework.Board;

namespace Sytazo.Paint.Inks.HighPrecision.Inking;

/// <summary>
/// 表示一个从板书输入的高精度输入模式。
/// </summary>
public class HighPrecisionInputFromBoardWritingMode : DynamicPressureFactorInputFromBoardWritingMode
{
    /// <summary>
    /// 创建 <see cref="HighPrecisionInputFromBoardWritingMode"/> 的新实例。
    /// </summary>
    public HighPrecisionInputFromBoardWritingMode(PressureFactorConverter converter) : base(converter)
    {
    }

    protected HighPrecisionInputFromBoardWritingMode()
    {
    }

    /// <inheritdoc />
    protected override void OnSwitchOn()
    {
        var board = GetBoard();
        // The flag is copied once per switch-on, so a change to the board setting takes effect
        // only at the next switch-on.
        HighPrecisionWritingModeBoardSettings = board.GetSettings<HighPrecisionWritingModeBoardSettings>();
        NeedCollectStrokeDetails = HighPrecisionWritingModeBoardSettings.NeedCollectStrokeDetails;

        base.OnSwitchOn();
    }

    /// <inheritdoc />
    protected override void OnSwitchOff()
    {
        base.OnSwitchOff();
    }

    private bool NeedCollectStrokeDetails { get; set; }

    /// <summary>
    /// One recorder per mode, shared with the nested dynamic renderer through its m_SoftPenMode
    /// reference.
    /// </summary>
    private WritingInkRecorder WritingInkRecorder { get; } = new();

    protected override Element? StrokeSynchronizerToElement(InkSynchronizer.StrokeSynchronizer synchronizer)
    {
        var stylusPointCollection = synchronizer.StylusPointCollection;
        // A null or empty point collection produces no element at all.
        if (stylusPointCollection == null || !stylusPointCollection.Any())
        {
            return null;
        }

        // Cloning gives the new element its own DrawingAttributes, so later changes on the
        // synchronizer do not alter finished ink.
        var drawingAttributes = synchronizer.DrawingAttributes.Clone();

        var customStrokeInk = new CombinedStroke(stylusPointCollection, drawingAttributes);

        if (NeedCollectStrokeDetails)
        {
            // Details are fetched by StylusDeviceId, pairing them with the points that the
            // renderer recorded for that device.
            customStrokeInk.StrokePointDetailsList = WritingInkRecorder
                .PopStrokePointDetails(synchronizer.StylusDeviceId);
        }

        var ink = new HighPrecisionInkElement((Stroke)customStrokeInk,
            HighPrecisionWritingModeBoardSettings.InkStrokeRenderSettings);

        return ink;
    }

    protected override HardPenInputFromBoardDynamicRenderer GetDynamicRenderer(InkCanvas inkCanvas)
    {
        // The renderer is stored in DynamicRenderer as well as returned, so later callers can
        // reach it through the property.
        return DynamicRenderer = new HighPrecisionDynamicRenderer(inkCanvas, this);
    }

    /// <summary>
    /// 获取或设置动态渲染器。
    /// </summary>
    public HardPenInputFromBoardDynamicRenderer DynamicRenderer { get; protected set; } = null!;

    private HighPrecisionWritingModeBoardSettings HighPrecisionWritingModeBoardSettings { get; set; } = null!;

    /// <summary>
    /// 表示高精度动态渲染器。
    /// </summary>
    private class HighPrecisionDynamicRenderer : DynamicPressureFactorDynamicRenderer
    {
        private readonly HighPrecisionInputFromBoardWritingMode m_SoftPenMode;
        /// <summary>
        /// Created on first access and cached, so the live renderer and the tip builder share one
        /// instance.
        /// </summary>
        private InkStrokeRender? m_InkStrokeRender;

        public HighPrecisionDynamicRenderer(InkCanvas inkCanvas, HighPrecisionInputFromBoardWritingMode softPenMode)
            : base(inkCanvas, softPenMode)
        {
            m_SoftPenMode = softPenMode;
        }

        /// <inheritdoc />
        protected override void OnInit()
        {
            // Reading InkStrokeRender here triggers its lazy creation if the tip builder has not
            // already done so.
            Render = new HighPrecisionInkRender(InkStrokeRender);
        }

        /// <inheritdoc />
        public override InkStrokeTipBuilder GetInkStrokeTipBuilder()
        {
            return new HighPrecisionInkStrokeTipBuilder(m_SoftPenMode, InkStrokeRender);
        }

        private InkStrokeRender InkStrokeRender
        {
            get
            {
                if (m_InkStrokeRender == null)
                {
                    // Settings stays null until the owning mode's OnSwitchOn runs. Unlike
                    // HighPrecisionInkElement, any non-null render settings produce a new
                    // InkStrokeRender here, whatever their pressure converter. The result is
                    // cached and is not rebuilt if the settings change later.
                    var algorithm = Settings?.InkStrokeRenderSettings;

                    if (algorithm == null)
                    {
                        m_InkStrokeRender = HighPrecisionInkStrokeRender.Instance;
                    }
                    else
                    {
                        m_InkStrokeRender = new InkStrokeRender(algorithm);
                    }
                }

                return m_InkStrokeRender;
            }
        }

        /// <inheritdoc />
        protected override void OnDown(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            // Details are recorded before the base handler processes the same batch; down, move
            // and up all follow this order.
            CollectStrokePointDetails(stylusPointCollectionInfo);
            base.OnDown(stylusPointCollectionInfo);
        }

        /// <inheritdoc />
        protected override void OnMove(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            CollectStrokePointDetails(stylusPointCollectionInfo);
            base.OnMove(stylusPointCollectionInfo);
        }

        /// <inheritdoc />
        protected override void OnUp(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            CollectStrokePointDetails(stylusPointCollectionInfo);
            base.OnUp(stylusPointCollectionInfo);
        }

        private void CollectStrokePointDetails(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            // The flag is read from the mode on every batch, so it follows the mode's latest
            // switch-on.
            if (NeedCollectStrokeDetails)
            {
                WritingInkRecorder.CollectStrokePointDetails(stylusPointCollectionInfo);
            }
        }

        private WritingInkRecorder WritingInkRecorder => m_SoftPenMode.WritingInkRecorder;

        private bool NeedCollectStrokeDetails => m_SoftPenMode.NeedCollectStrokeDetails;

        private HighPrecisionWritingModeBoardSettings? Settings => m_SoftPenMode.HighPrecisionWritingModeBoardSettings;

        /// <summary>
        /// 表示一个高精度墨迹笔画生成器。
        /// </summary>
        private class HighPrecisionInkStrokeTipBuilder : DynamicPressureFactorInkStrokeTipBuilder
        {
            private readonly InkStrokeRender m_InkStrokeRender;

            /// <summary>
            /// 使用 <see cref="DynamicPressureFactorInputFromBoardWritingMode"/>、<see cref="InkStrokeRender"/> 来创建
            /// <see cref="HighPrecisionInkStrokeTipBuilder"/> 的新实例。
            /// </summary>
            public HighPrecisionInkStrokeTipBuilder(
                DynamicPressureFactorInputFromBoardWritingMode softInputFromBoardWritingMode,
                InkStrokeRender inkStrokeRender) : base(softInputFromBoardWritingMode)
            {
                this.m_InkStrokeRender = inkStrokeRender;
            }

            public InkStrokeRender InkStrokeRender => m_InkStrokeRender;

            /// <inheritdoc />
            public override DrawingVisual CreateStroke()
            {
                // Each call replaces the stored visual; Redraw always draws into the visual made
                // by the most recent CreateStroke.
                StrokeTipVisual =
                    new HighPrecisionStrokeTipVisual(Brush, DrawingAttributes, InkStrokeRender);

                return StrokeTipVisual;
            }

            public override void Redraw()
            {
                // Redraws the whole tip from the builder's current StrokeTipCollection rather than
                // appending to it.
                StrokeTipVisual.Redraw(StrokeTipCollection);
            }

            private HighPrecisionStrokeTipVisual StrokeTipVisual { get; set; } = null!;
        }

        public class HighPrecisionStrokeTipVisual : DrawingVisual
        {
            private readonly SolidColorBrush m_Brush;
            private readonly DrawingAttributes m_DrawingAttributes;
            private readonly InkStrokeRender m_InkStrokeRender;

            public HighPrecisionStrokeTipVisual(SolidColorBrush brush, DrawingAttributes drawingAttributes,
                InkStrokeRender inkStrokeRender)
            {
                m_Brush = brush;
                m_DrawingAttributes = drawingAttributes;
                m_InkStrokeRender = inkStrokeRender;
            }

            public void Redraw(StylusPointCollection stylusPoints)
            {
                // RenderOpen replaces the visual's previous content. Disposing the context at the
                // end of the method commits the new drawing.
                using var context = RenderOpen();
                // No debug flag is passed here, unlike HighPrecisionInkElement.DrawStroke.
                m_InkStrokeRender.RenderInk(context,
                    stylusPoints,
                    m_DrawingAttributes,
                    m_Brush);
            }
        }
    }

    private class HighPrecisionInkRender : DynamicRenderer.InkRenderer
    {
        private readonly InkStrokeRender m_InkStrokeRender;

        public HighPrecisionInkRender(InkStrokeRender inkStrokeRender)
        {
            m_InkStrokeRender = inkStrokeRender;
        }

        protected override Visual_.StrokeVisual CreateStrokeVisual(
            DynamicRenderer.StrokeInfo strokeInfo,
            StylusPointCollection stylusPointCollection)
        {
            // Each live stroke gets its own visual, built with the stroke's fill brush and
            // attributes, while all visuals share one renderer.
            return new HighPrecisionStrokeVisual(strokeInfo.FillSolidColorBrush,
                strokeInfo.DrawingAttributes,
                stylusPointCollection,
                InkStrokeRender);
        }

        private InkStrokeRender InkStrokeRender => m_InkStrokeRender;
    }

    private class HighPrecisionStrokeVisual : Visual_.StrokeVisual
    {
        private readonly DrawingAttributes m_DrawingAttributes;
        private readonly Brush? m_Brush;
        private readonly InkStrokeRender m_InkStrokeRender;

        public HighPrecisionStrokeVisual(
            SolidColorBrush brush,
            DrawingAttributes drawingAttributes,
            StylusPointCollection stylusPointCollection,
            InkStrokeRender inkStrokeRender) : base(brush, drawingAttributes, stylusPointCollection)
        {
            m_InkStrokeRender = inkStrokeRender;
            // This flag is set in the constructor, before any redraw, alongside the stored
            // attributes and brush that CustomRedraw uses.
            ShouldUseCustomRedraw = true;
            m_DrawingAttributes = drawingAttributes;
            m_Brush = brush;
        }

        private InkStrokeRender InkStrokeRender
        {
            get { return m_InkStrokeRender; }
        }

        protected override void CustomRedraw()
        {
            using var context = RenderOpen();
            // Draws the base visual's current Stroke points, so each redraw reflects every point
            // collected so far.
            InkStrokeRender.RenderInk(context,
                Stroke.StylusPoints,
                m_DrawingAttributes,
                m_Brush);
        }
    }
}
