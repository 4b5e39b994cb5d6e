/*
 * Turns pen input arriving through a board's input layer into ink on the board's current slide. On
 * switch on, one InkCanvas is created lazily and fed by the board's stylus plug-in source, or
 * moved onto the current slide, and it is kept for the instance's lifetime. Board content-offset
 * and scale changes keep a board-to-content matrix current in both this mode and the renderer.
 * Mouse points are converted by that matrix and pushed into the renderer by hand. Collected
 * strokes are dried into elements wrapped in InkToStaticInk and added to the slide. OnSwitchOn and
 * OnSwitchOff must alternate, because each call adds or removes the same event subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Settings;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Sytazo.ComponentModel;
using Sytazo.Windows.Input;
using System.ComponentModel;
using System.Diagnostics;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Inks;

public class HardPenInputFromBoardWritingMode : WritingPenMode, IPenMode, IDisposable
{
	/// <summary>
	/// Maps board coordinates to slide content coordinates: p becomes (p - contentOffset) /
	/// contentScale. UpdateBoardMatrix rebuilds it, and the same matrix is copied into the
	/// renderer.
	/// </summary>
	private Matrix transformFromBoard = Matrix.Identity;

	private InkCanvas _inkCanvas;

	/// <summary>
	/// Device ids seen in OnDeviceDown while the mode was on; a collected stroke from one of these
	/// ids is always dried. It is a list, so a repeated down adds a second entry, and each dried
	/// stroke removes one.
	/// </summary>
	private readonly List<int> collectingStrokes = new List<int>();

	private DependencyPropertyDescriptor contentOffsetDpDescriptor;

	private DependencyPropertyDescriptor contentScaleXDpDescriptor;

	private DependencyPropertyDescriptor contentScaleYDpDescriptor;

	private Board board;

	/// <summary>
	/// Depth of StrokesCollected calls still inside their drying loop; only a call that brings it
	/// back to zero ends the dry.
	/// </summary>
	private int dryCount;

	/// <summary>
	/// True between the end of OnSwitchOn and OnSwitchOff; strokes collected while it is false are
	/// ignored.
	/// </summary>
	private bool isOnSwitchOn;

	private bool isCollectingStrokes;

	/// <summary>
	/// The last InkToStaticInk created by StrokesCollected, kept so OnSwitchOff can reset it.
	/// </summary>
	private InkToStaticInk inkToStaticInk;

	private InkBoardSettings inkBoardSettings;

	protected InkCanvas InkCanvas
	{
		get
		{
			return _inkCanvas;
		}
		set
		{
			_inkCanvas = value;
		}
	}

	protected Matrix TransformFromBoard
	{
		get
		{
			return transformFromBoard;
		}
		set
		{
			transformFromBoard = value;
		}
	}

	private bool AllowsMouseInput
	{
		get
		{
			return InkCanvas.DynamicRenderer.AllowsMouseInput;
		}
	}

	private Board CurrentBoard
	{
		get
		{
			// Resolves the board once and caches the first non-null result, so later calls return
			// the same board even if GetBoard would now give another.
			return board ?? (board = GetBoard());
		}
	}

	[Conditional("DEBUG")]
	private void Trace(string str)
	{
	}

	public HardPenInputFromBoardWritingMode()
	{
	}

	protected HardPenInputFromBoardWritingMode(ModeSettings modeSettings)
		: base(modeSettings)
	{
	}

	/// <summary>
	/// The canvas is reused across switch-ons; only the first call builds it and subscribes to its
	/// events, so those handlers are never added twice.
	/// </summary>
	protected override void OnSwitchOn()
	{
		Board board = CurrentBoard;
		Slide currentSlide = base.CurrentSlide;
		InkBoardSettings = BoardSettingExtensions.GetSettings<InkBoardSettings>(board);
		if (InkCanvas == null)
		{
			// The event source is set before the renderer is assigned, so the renderer is created
			// on a canvas that already reads board input.
			InkCanvas = new InkCanvas(captureAllViewObject: false);
			AddStylusPlugInSource(board, InkCanvas);
			InkCanvas.DynamicRenderer = GetDynamicRenderer(InkCanvas);
			// The renderer must not take mouse input itself, because OnDeviceDown, OnDeviceMove
			// and OnDeviceUp feed mouse points into it after converting their coordinates.
			InkCanvas.DynamicRenderer.AllowsMouseInput = false;
			currentSlide.AddUtilities(InkCanvas);
			InkCanvas.Init();
			InkCanvas.StrokesCollected += InkCanvas_StrokesCollected;
			InkCanvas.DynamicRendererChanged += InkCanvas_OnDynamicRendererChanged;
		}
		else if (!currentSlide.ContainsUtilities(InkCanvas))
		{
			// The canvas is still attached to another slide from an earlier use; debug builds
			// throw here, and other builds detach it before adding it to the current slide.
			Slide slide = Slide.GetSlide(InkCanvas);
			if (slide != null)
			{
				if (DebuggingProperties.IsDebug)
				{
					Board slideBoard = slide.Parent as Board;
					if (slideBoard != null && slideBoard != board)
					{
						throw new ArgumentException($"跨Board使用笔模式，一个笔模式实例只能在一个 Board 使用，当前的笔模式已经在 Board = {slideBoard.Name} {slideBoard.GetHashCode()} 使用{(isOnSwitchOn ? "，同时这个笔模式还在开启过程中" : "")}，此时在 Board = {board.Name} {board.GetHashCode()} 上使用了这个笔模式，如果你不知道当前发生了什么，请将李雷叫过去");
					}
					ArgumentException ex = new ArgumentException("在重新打开笔模式，发现切换模式" + (isOnSwitchOn ? "不成对，上一次的笔模式没有关闭" : "成对，上一次的笔模式已经关闭但没有预期从页面移除"));
					ex.Data["笔迹所在的页面"] = slide.Id;
					ex.Data["当前模式所在的页面"] = currentSlide.Id;
					throw ex;
				}
				slide.RemoveUtilities(InkCanvas);
			}
			currentSlide.AddUtilities(InkCanvas);
			InkCanvas.Start();
		}
		// Tags the canvas with the slide it now serves; OnSwitchOff clears the tag.
		InkCanvas.SetValue(Slide.SlideProperty, base.CurrentSlide);
		InkBoardSettings.PropertyChanged += InkBoardSettings_OnPropertyChanged;
		// Normalization is read only at switch on; a scale of 1.0 leaves ink thickness unchanged.
		if (InkBoardSettings.NormalizeInkThickness)
		{
			InkCanvas.DynamicRenderer.UpdateInkThicknessScaleForNormalize(InkThicknessUtils.GetInkThicknessScaleForNormalize(base.CurrentSlide));
		}
		else
		{
			InkCanvas.DynamicRenderer.UpdateInkThicknessScaleForNormalize(1.0);
		}
		UpdateInkBoardSettings();
		UpdateBoardMatrix();
		// Each descriptor re-runs the settings update and the matrix rebuild when the board's
		// content scale or offset changes; OnSwitchOff removes the same handlers.
		contentScaleXDpDescriptor = DependencyPropertyDescriptor.FromProperty(Board.ContentScaleXProperty, typeof(Board));
		contentScaleXDpDescriptor.AddValueChanged(board, UpdateBoardContentLocation);
		contentScaleYDpDescriptor = DependencyPropertyDescriptor.FromProperty(Board.ContentScaleYProperty, typeof(Board));
		contentScaleYDpDescriptor.AddValueChanged(board, UpdateBoardContentLocation);
		contentOffsetDpDescriptor = DependencyPropertyDescriptor.FromProperty(Board.ContentOffsetProperty, typeof(Board));
		contentOffsetDpDescriptor.AddValueChanged(board, UpdateBoardContentLocation);
		// Set just before the base call, so strokes are accepted only once setup is complete.
		isOnSwitchOn = true;
		base.OnSwitchOn();
	}

	/// <summary>
	/// Undoes OnSwitchOn in reverse, but the canvas object is kept for the next switch on; pending
	/// device ids and the last static ink are discarded.
	/// </summary>
	protected override void OnSwitchOff()
	{
		InkCanvas.Stop();
		Board board = CurrentBoard;
		base.CurrentSlide.RemoveUtilities(InkCanvas);
		InkBoardSettings.PropertyChanged -= InkBoardSettings_OnPropertyChanged;
		contentScaleXDpDescriptor.RemoveValueChanged(board, UpdateBoardContentLocation);
		contentScaleYDpDescriptor.RemoveValueChanged(board, UpdateBoardContentLocation);
		contentOffsetDpDescriptor.RemoveValueChanged(board, UpdateBoardContentLocation);
		inkToStaticInk?.Reset();
		collectingStrokes.Clear();
		InkCanvas.ClearValue(Slide.SlideProperty);
		isOnSwitchOn = false;
		base.OnSwitchOff();
	}

	public void LostCapture()
	{
		InkCanvas.LostCapture();
	}

	/// <summary>
	/// Debug builds refuse to dispose a mode that is still on; other builds first replace the
	/// board's mode with a DisposedMode, then dispose the canvas.
	/// </summary>
	public void Dispose()
	{
		if (base.IsOn)
		{
			if (DebuggingProperties.IsDebug)
			{
				throw new InvalidOperationException("禁止在当前 " + GetType().FullName + " Mode 使用过程中，调用 Dispose 进行释放，请先在 Board 中将此 Mode 切走。仅调试下抛出，如有问题请找李雷");
			}
			Board board = GetBoard();
			if (board != null)
			{
				board.Mode = new DisposedMode();
			}
		}
		InkCanvas?.Dispose();
	}

	protected override void OnDeviceDown(ModeInputEventArgs e)
	{
		int id = e.Id;
		if (IsMouse(id))
		{
			StylusPointCollection inputPoints = CollectPoints(e.GetStylusPoints());
			InkCanvas.DynamicRenderer.Down(id, Environment.TickCount, inputPoints);
		}
		// Every device id is recorded, not only the mouse, so its stroke is always dried in
		// StrokesCollected.
		collectingStrokes.Add(id);
		base.OnDeviceDown(e);
	}

	protected override void OnDeviceMove(ModeInputEventArgs e)
	{
		int id = e.Id;
		if (IsMouse(id))
		{
			StylusPointCollection inputPoints = CollectPoints(e.GetStylusPoints());
			InkCanvas.DynamicRenderer.Move(id, Environment.TickCount, inputPoints);
		}
		base.OnDeviceMove(e);
	}

	protected override void OnDeviceUp(ModeInputEventArgs e)
	{
		int id = e.Id;
		if (IsMouse(id))
		{
			StylusPointCollection inputPoints = CollectPoints(e.GetStylusPoints());
			InkCanvas.DynamicRenderer.Up(id, Environment.TickCount, inputPoints);
		}
		base.OnDeviceUp(e);
	}

	/// <summary>
	/// Without a slide the previous matrix stays in place. Example: offset (10,20) and scale 2 map
	/// board point (20,30) to content point (5,5).
	/// </summary>
	private void UpdateBoardMatrix()
	{
		Slide currentSlide = base.CurrentSlide;
		if (currentSlide == null)
		{
			return;
		}
		double contentScaleX = Board.GetContentScaleX(currentSlide);
		double contentScaleY = Board.GetContentScaleY(currentSlide);
		Vector contentOffset = Board.GetContentOffset(currentSlide);
		// A default WPF Matrix is the identity, so Translate then Scale give offset-then-scale
		// order.
		Matrix m = default(Matrix);
		m.Translate(0.0 - contentOffset.X, 0.0 - contentOffset.Y);
		m.Scale(1.0 / contentScaleX, 1.0 / contentScaleY);
		TransformFromBoard = m;
		((HardPenInputFromBoardDynamicRenderer)InkCanvas.DynamicRenderer).TransformFromBoard = m;
	}

	/// <summary>
	/// Only the renderer's mouse id counts as mouse; stylus and touch ids reach the renderer
	/// through the plug-in source instead.
	/// </summary>
	private static bool IsMouse(int id)
	{
		return id == DynamicRenderer.MouseId;
	}

	private void UpdateBoardContentLocation(object sender, EventArgs e)
	{
		UpdateInkBoardSettings();
		UpdateBoardMatrix();
	}

	private void InkBoardSettings_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		UpdateInkBoardSettings();
	}

	/// <summary>
	/// Applies the inverse of TransformFromBoard, p * contentScale + contentOffset, so the renderer
	/// can map the point back. With offset (10,20) and scale 2, (5,5) becomes (20,30). StylusPoint
	/// is a struct, so each modified copy is written back by index.
	/// </summary>
	private StylusPointCollection CollectPoints(IEnumerable<StylusPoint> stylusPointList)
	{
		StylusPointCollection stylusPointCollection = new StylusPointCollection(stylusPointList);
		Matrix m = TransformFromBoard;
		m.Invert();
		for (int i = 0; i < stylusPointCollection.Count; i++)
		{
			StylusPoint stylus = stylusPointCollection[i];
			System.Windows.Point p = stylus.ToPoint();
			p = m.Transform(p);
			stylus.X = p.X;
			stylus.Y = p.Y;
			stylusPointCollection[i] = stylus;
		}
		return stylusPointCollection;
	}

	private void AddStylusPlugInSource(Board board, InkCanvas inkCanvas)
	{
		if (Board.GetRenderSource(board) is IStylusPlugInSource stylusPlugInSource)
		{
			inkCanvas.EventSource = stylusPlugInSource;
		}
		else if (DebuggingProperties.IsDebug)
		{
			throw new InvalidOperationException("Board 没有提供注入的输入，要求 Board 的输入层是 BoardEventSource 将样式的 PART_DecoratorSource 修改为 BoardEventSource 类");
		}
	}

	protected InkBoardSettings InkBoardSettings
	{
		get
		{
			return inkBoardSettings;
		}
		set
		{
			inkBoardSettings = value;
		}
	}

	protected virtual HardPenInputFromBoardDynamicRenderer GetDynamicRenderer(InkCanvas inkCanvas)
	{
		return new HardPenInputFromBoardDynamicRenderer(inkCanvas);
	}

	private void InkCanvas_OnDynamicRendererChanged(object sender, DynamicRenderer e)
	{
		if (base.IsOn)
		{
			UpdateInkBoardSettings();
			UpdateBoardMatrix();
			e.AllowsMouseInput = false;
		}
	}

	/// <summary>
	/// A stroke is turned into an element only if its device id was seen by OnDeviceDown, it has
	/// more than 50 points, or it lost capture. Other strokes are dropped from the slide, but the
	/// dry is still ended for them.
	/// </summary>
	protected virtual void InkCanvas_StrokesCollected(object sender, InkSynchronizer e)
	{
		if (!isOnSwitchOn)
		{
			return;
		}
		isCollectingStrokes = true;
		dryCount++;
		// Only the last element made in this batch is remembered in the field, and only when at
		// least one was made.
		InkToStaticInk inkToStaticInk = null;
		foreach (InkSynchronizer.StrokeSynchronizer item in e.BeginDry())
		{
			int isCollecting = (collectingStrokes.Contains(item.StylusDeviceId) ? 1 : 0);
			int isLongStroke = ((((item.StylusPointCollection != null) ? item.StylusPointCollection.Count : 0) > 50) ? 1 : 0);
			bool lostCapture = item.LostCapture;
			if (isCollecting != 0 || isLongStroke != 0 || lostCapture)
			{
				Element element = StrokeSynchronizerToElement(item);
				if (element != null)
				{
					inkToStaticInk = new InkToStaticInk(element, base.CurrentSlide);
					inkToStaticInk.AddToSlide();
				}
				collectingStrokes.Remove(item.StylusDeviceId);
			}
		}
		if (inkToStaticInk != null)
		{
			this.inkToStaticInk = inkToStaticInk;
		}
		isCollectingStrokes = false;
		dryCount--;
		// A call made while another is still in its loop sees dryCount above zero and leaves
		// EndDry to the outer call.
		if (dryCount == 0 && !isCollectingStrokes)
		{
			EndDry(e);
		}
	}

	protected virtual void EndDry(InkSynchronizer synchronizer)
	{
		synchronizer.EndDry();
	}

	protected virtual Element StrokeSynchronizerToElement(InkSynchronizer.StrokeSynchronizer synchronizer)
	{
		return AsInk(synchronizer);
	}

	/// <summary>
	/// Returns null for a null or empty point collection, so StrokesCollected adds nothing. The
	/// drawing attributes are cloned so the ink does not share them with the synchronizer.
	/// </summary>
	protected virtual Ink AsInk(InkSynchronizer.StrokeSynchronizer synchronizer)
	{
		StylusPointCollection stylusPointCollection = synchronizer.StylusPointCollection;
		if (stylusPointCollection == null)
		{
			return null;
		}
		if (!stylusPointCollection.Any())
		{
			return null;
		}
		DrawingAttributes drawingAttributes = synchronizer.DrawingAttributes.Clone();
		CombinedStroke combinedStroke = new CombinedStroke(stylusPointCollection, drawingAttributes);
		combinedStroke.GetGeometry(combinedStroke.DrawingAttributes);
		return new Ink(combinedStroke);
	}

	protected virtual void UpdateInkBoardSettings()
	{
		InkCanvas.DynamicRenderer.UpdateInkBoardSettings(InkBoardSettings);
	}
}
