/*
 * Runs one touch gesture session that either moves, scales and rotates a single element or pans
 * and zooms the whole board. The first ManipulationDelta of a session creates a ManipulationInfo
 * and decides the session type once, and every later delta goes to ManipulateElement or
 * ManipulateSlide by that decision. Because deltas arrive irregularly, each completed input
 * restarts a DispatcherTask, and the session closes only when it fires: an undo operation is
 * recorded, ManipulationGestureCompletedEvent bubbles from the board, and ManipulationCompleted is
 * raised. Switching on saves the render source's local IsManipulationEnabled value; switching off
 * restores or clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Documents;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.SelectionBoxs;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Windows;
using Sytazo.Windows.Mathematics;
using Sytazo.Windows.Threading;

namespace Sytazo.Paint.Features;

/// <summary>
/// 当前Slide上支持元素的操作，缩放和平移功能恢复非鼠标mode时的手势功能。
/// </summary>
public class ManipulationGestureMode : Mode, IModeSwitching
{
	/// <summary>
	/// Bubbling routed event raised on the board each time CompleteManipulationSession closes a
	/// session.
	/// </summary>
	public static readonly RoutedEvent ManipulationGestureCompletedEvent = EventManager.RegisterRoutedEvent(
		"ManipulationGestureCompleted", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
		typeof(ManipulationGestureMode));

	public event EventHandler ManipulationCompleted;

	private ManipulationInfo _manipulationInfo;
	/// <summary>
	/// Closes the session when it fires; OnInputCompleted restarts it and OnDeviceMove or
	/// OnSwitchOff stops it, so only a pause after the last input ends the gesture.
	/// </summary>
	private readonly DispatcherTask _manipulationCompleteExecuter;
	/// <summary>
	/// Local IsManipulationEnabled value seen at switch-on; null means none was set, and
	/// OnSwitchOff then clears the property instead of writing a value.
	/// </summary>
	private bool? _renderSourceIsManipulationEnabled;

	public ManipulationGestureMode() : base(new ModeSettings { IsTouchCursorVisible = false })
	{
		_manipulationCompleteExecuter = new DispatcherTask(30, OnCompleteManipulationSession);
	}

	/// <summary>
	/// Both directions of a switch set SuppressSourceModeUnselect, so it holds whether this mode is
	/// entered or left.
	/// </summary>
	public void OnSwitchingFrom(ModeSwitchingArgs args)
	{
		args.SuppressSourceModeUnselect = true;
	}

	public void OnSwitchingTo(ModeSwitchingArgs args)
	{
		args.SuppressSourceModeUnselect = true;
	}

	protected override void OnSwitchOn()
	{
		var renderSource = Board.GetRenderSource(CurrentSlide);

		var localValue =
			renderSource.ReadLocalValue(UIElement.IsManipulationEnabledProperty);
		_renderSourceIsManipulationEnabled = null;
		if (localValue != DependencyProperty.UnsetValue)
		{
			_renderSourceIsManipulationEnabled = (bool)localValue;
		}

		renderSource.IsManipulationEnabled = true;
		renderSource.ManipulationStarting += OnManipulationStarting;
		renderSource.ManipulationDelta += OnManipulationDelta;
	}

	protected override void OnSwitchOff()
	{
		_manipulationCompleteExecuter.Stop();

		var renderSource = Board.GetRenderSource(CurrentSlide);
		renderSource.ManipulationStarting -= OnManipulationStarting;
		renderSource.ManipulationDelta -= OnManipulationDelta;
		if (_renderSourceIsManipulationEnabled.HasValue)
		{
			renderSource.IsManipulationEnabled = _renderSourceIsManipulationEnabled.Value;
		}
		else
		{
			renderSource.ClearValue(UIElement.IsManipulationEnabledProperty);
		}

		if (IsManipulating)
		{
			CompleteManipulationSession();
		}
	}

	private void OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
	{
		// A touch arriving while a session is still open is allowed as single-touch so it can
		// continue that session; otherwise the setting decides.
		if (IsManipulating)
		{
			e.IsSingleTouchEnabled = true;
		}
		else
		{
			e.IsSingleTouchEnabled = Settings.IsSingleTouchEnabled;
		}

		e.Mode = ManipulationModes.All;

		// Raised for every starting manipulation, including one that joins an open session, with
		// the slide's current selection.
		var args = new ManipulateStartRoutedEventArgs(CurrentSlide, CurrentSlide.GetSelectedElements());
		args.Slide.RaiseEvent(args);
	}

	private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
	{
		// 假如是无效操作，则此处忽略处理。
		if (_manipulationInfo?.IsValid == false)
		{
			return;
		}

		// 已经开始的话继续示踪。
		var board = GetBoard();
		// A null info means a new session, created on the first delta. A session marked invalid
		// keeps its info, so every delta returns above until the timer closes it.
		_manipulationInfo ??= new ManipulationInfo();
		_manipulationInfo.RecordPoints(e.Manipulators, board);

		// 决策操作类型。
		if (_manipulationInfo.HasDecidedManipulationType == false)
		{
			// Decided once per session from the first delta's manipulators; fingers added later do
			// not change the choice.
			DecideManipulationType(board, e.Manipulators);
		}

		// 依据决策执行操作。
		if (_manipulationInfo.IsSingleElmentManipulation)
		{
			ManipulateElement(e, board);
		}
		else
		{
			ManipulateSlide(e, board);
		}
	}

	/// <summary>
	/// ManipulationDelta 之间的事件间隔不稳定，实测连续两次相隔300多毫秒，因此用定时器模拟实现“最后一次相应时完成”
	/// </summary>
	public bool IsManipulating => _manipulationInfo != null;

	protected override void OnInputCompleted(ModeInputEventArgs e)
	{
		if (IsManipulating)
		{
			// Restarted rather than started, so each further input pushes the close back by the
			// full delay.
			_manipulationCompleteExecuter.Restart();
		}

		// Raised on every completed input with no elements, whether or not a session is open.
		var args = new ManipulateEndRoutedEventArgs(CurrentSlide, new Element[0]);
		args.CurrentBehavior = args.PrimaryBehavior;

		args.Slide.RaiseEvent(args);
	}

	protected override void OnDeviceMove(ModeInputEventArgs e)
	{
		_manipulationCompleteExecuter.Stop();//上次操作未完成，可能离开板面
	}

	private void ManipulateElement(ManipulationDeltaEventArgs e, Board board)
	{
		var elementInfo = _manipulationInfo.ManipulationElementInfo;
		var element = elementInfo.Element;
		var permitedTransforms = elementInfo.PermittedTransforms;

		var isScaleAllowed = permitedTransforms.HasFlag(PermittedTransforms.CornerScale) ||
							 permitedTransforms.HasFlag(PermittedTransforms.ScaleTransform);
		var isRotateAllowed = permitedTransforms.HasFlag(PermittedTransforms.Rotate) ||
							  permitedTransforms.HasFlag(PermittedTransforms.RotateTransform);

		// HasRotatingStarted latches: once cumulative rotation passes the threshold (1 when the
		// element has no ThresholdBoardSettings), rotation stays on for the rest of the session.
		if (!elementInfo.HasRotatingStarted)
		{
			elementInfo.HasRotatingStarted = SelectionRotateTransformer.IsRotationBigEnough(
				e.CumulativeManipulation.Rotation,
				element.GetSettings<ThresholdBoardSettings>()?.ManipulationRotateThreshold ?? 1);
		}

		//轻微旋转启动时间长，会导致元素位置错误。
		if (!elementInfo.HasRotatingStarted)
		{
			isRotateAllowed = false;
		}

		// Translation always passes through; disallowed scaling becomes scale (1,1) with zero
		// expansion, and disallowed or not-yet-started rotation becomes 0.
		var filteredDelta = new ManipulationDelta(
			e.DeltaManipulation.Translation,
			isRotateAllowed ? e.DeltaManipulation.Rotation : 0,
			isScaleAllowed ? e.DeltaManipulation.Scale : new Vector(1, 1), //不能传递 manipulation.Scale， 其成员为NaN，传递给变换函数后会清除变换，导致位置错误
			isScaleAllowed ? e.DeltaManipulation.Expansion : new Vector(0, 0));

		Transform(board, element, filteredDelta, e.ManipulationOrigin);
	}

	private void ManipulateSlide(ManipulationDeltaEventArgs e, Board board)
	{
		// Scale is a per-axis factor vector, so its length over √2 gives the uniform factor: (1.1,
		// 1.1) has length 1.556, giving 1.1.
		var scale = e.DeltaManipulation.Scale.Length / Math.Sqrt(2);

		if (Settings.IsScalingEnabled && !_manipulationInfo.HasScalingStarted)
		{
			// Once ScaleGestureTester accepts the trace, finger count and velocities, the check is
			// skipped for the rest of the session; on that delta the factor is squared, so 1.1
			// becomes 1.21.
			if (ScaleGestureTester.IsScaleGesture(
					_manipulationInfo.TracePoints,
					e.Manipulators.Count(),
					e.Velocities.ExpansionVelocity.Length / Math.Sqrt(2),
					e.Velocities.LinearVelocity.Length / Math.Sqrt(2)))
			{
				_manipulationInfo.HasScalingStarted = true;
				scale *= scale; //由于 Scale 返回两个平方的平均，因此要再平方一次
			}
		}

		// Until scaling starts, or when it is disabled, the factor is 1, though ScaleAligning can
		// still move ContentScale if it lies outside the bounds or near a pivot.
		if (!_manipulationInfo.HasScalingStarted)
		{
			scale = 1;
		}

		//这个缩放必须返回到计算之前
		scale = ScaleAligning(
			board,
			scale,
			Settings.MinScaleRatio,
			Settings.MaxScaleRatio,
			Settings.AutoScaleAliagningThreshold,
			Settings.AutoScaleAliagningPivots);
		var args = new ManipulatingRoutedEventArgs(board.CurrentSlide, new Element[0])
		{
			RoutedEvent = Transformer.TransformDeltaEvent
		};
		args.CurrentBehavior = args.PrimaryBehavior;
		// Kept so the event reports the offset difference and scale ratio actually applied after
		// clamping and snapping.
		var oldOffset = board.ContentOffset;
		var oldScale = board.ContentScale;

		Transform(board, scale, e.ManipulationOrigin, e.DeltaManipulation.Translation);

		args.BoardDeltaOffset = board.ContentOffset - oldOffset;
		args.BoardDeltaScale = board.ContentScale / oldScale;
		args.Slide.RaiseEvent(args);
	}

	private void DecideManipulationType(Board board, IEnumerable<IManipulator> manipulators)
	{
		_manipulationInfo.HasDecidedManipulationType = true;

		// Hit-testing happens only outside SlideManipulation; zero or several distinct elements
		// under the fingers fall through to slide manipulation.
		if (Settings.ElementBehaviorOnManipulation != ElementBehaviorOnManipulation.SlideManipulation)
		{
			var uniqueElementUnderManipulators = manipulators
				.Select(x => x.GetPosition(board.CurrentSlide))
				.Select(p => board.CurrentSlide.HitElement(p, level: ElementHitTestLevel.Always))
				.Where(x => x is not null)
				.Distinct().ToArray();

			if (uniqueElementUnderManipulators.Length == 1) //手指下恰好是一个元素
			{
				if (Settings.ElementBehaviorOnManipulation == ElementBehaviorOnManipulation.ElementManipulation)
				{
					var element = uniqueElementUnderManipulators.Single();
					_manipulationInfo.ManipulationElementInfo = new SingleElementManipulationInfo
					{
						Element = element,
						PermittedTransforms = element.GetPermittedTransform(),
						OriginalRotation = element.Rotation
					};

					if (this.Settings.IsUndoRedoEnabled)
					{
						// Paired with EndOperation in CompleteManipulationSession, which checks
						// the same setting.
						element.StartOperation();
					}
					return;
				}
				else if (Settings.ElementBehaviorOnManipulation == ElementBehaviorOnManipulation.Auto)
				{
					// The session stays open but every later delta is dropped and no undo record
					// is made.
					_manipulationInfo.IsValid = false; //自动识别模式下，元素操作则该手势被忽略
					return;
				}
			}
		}


		// Starting offset and scale for the slide undo operation written when the session closes.
		_manipulationInfo.OldOffset = board.ContentOffset;
		_manipulationInfo.OldScale = board.ContentScale;
	}

	/// <summary>
	/// Rebuilds the current content transform, applies the zoom about center and the pan, and takes
	/// the image of the origin as the new offset. Example: scale 1, offset (0,0), zoom 2 about
	/// (100,100) and no pan map the origin to (-100,-100), which becomes ContentOffset while
	/// ContentScale becomes 2.
	/// </summary>
	private static void Transform(Board board, double scale, Point center, Vector offset)
	{
		var transformMatrix = new Matrix();
		var pageScaleX = board.ContentScaleX;
		var pageScaleY = board.ContentScaleY;
		var pageOffset = board.ContentOffset;
		transformMatrix.Scale(pageScaleX, pageScaleY); //先缩放
		transformMatrix.Translate(pageOffset.X, pageOffset.Y); //后移动
		transformMatrix.ScaleAt(scale, scale, center.X, center.Y); //先缩放
		transformMatrix.Translate(offset.X, offset.Y); //后移动

		var pageRect = new Rect(new Point(), new Size(1, 1)); //这样变换后的 rect 是真实的变换后的对应的点的位置
		pageRect.Transform(transformMatrix);

		var translation = pageRect.TopLeft - new Point();

		board.ContentOffset = translation;
		board.ContentScale *= scale;
		board.ContentScaleX *= scale;
		board.ContentScaleY *= scale;
	}

	/// <summary>
	/// Returns a ratio to the current scale, not an absolute scale. Example: ContentScale 0.5 and
	/// scale 0.5 plan 0.25; with MinScaleRatio 0.3 this is clamped to 0.3 and 0.6 is returned.
	/// Within bounds, the first pivot that Nearly.Equals matches within the threshold replaces the
	/// planned value.
	/// </summary>
	private double ScaleAligning(Board board, double scale, double scaleMin, double scaleMax, double autoScaleAliagningThreshold, double[] autoScaleAliagningPivots)
	{
		double newScale = board.ContentScale * scale; //计划的最终缩放倍数
		if (newScale < scaleMin) //新旧缩放比小于最小界线，则取最小界线
		{
			newScale = scaleMin;
		}
		else if (newScale > scaleMax) //新旧缩放比大于最大界线，则取最大界线
		{
			newScale = scaleMax;
		}
		else
		{
			//在可接受的缩放范围内
			foreach (var pivot in autoScaleAliagningPivots)
			{
				//对每一个缩放倍数，判断计划的最终缩放倍数是否和给定的缩放倍数接近，如果接近，则取这个缩放倍数
				if (Nearly.Equals(newScale, pivot, autoScaleAliagningThreshold))
				{
					newScale = pivot;
					break; //找到接近的缩放倍数则退出。
				}
			}
		}

		scale = newScale / board.ContentScale;
		return scale;
	}

	/// <summary>
	/// Scales by targetScale about center, then translates by offset.
	/// </summary>
	public static Matrix GetTransformMatrix(Board board, double targetScale, Point center, Vector offset, double scaleMin, double scaleMax)
	{
		double scale = targetScale;
		var transformMatrix = new Matrix();
		transformMatrix.ScaleAt(scale, scale, center.X, center.Y);//先缩放
		transformMatrix.Translate(offset.X, offset.Y);//后移动
		return transformMatrix;
	}

	/// <summary>
	/// The slide-space length of a unit board vector gives the board-to-slide factor: if one board
	/// unit spans 0.5 slide units, a translation of (10,0) becomes (5,0). The center is mapped as a
	/// point; rotation, scale and expansion pass through.
	/// </summary>
	private static void ConvertToSlideCoordinate(Board board, ref ManipulationDelta delta, ref Point center)
	{
		var point1 = new Point(0, 0);
		var point2 = new Point(1, 0);
		var length = (board.TranslatePoint(point1, board.CurrentSlide) - board.TranslatePoint(point2, board.CurrentSlide)).Length;
		center = board.TranslatePoint(center, board.CurrentSlide);
		delta = new ManipulationDelta(delta.Translation * length, delta.Rotation, delta.Scale, delta.Expansion);
	}

	/// <summary>
	/// Works on local copies of Bounds and Rotation and writes both back after
	/// Transformer.Transform updates them.
	/// </summary>
	private static void Transform(Board board, Element element, ManipulationDelta delta, Point manipulationCenter)
	{
		ConvertToSlideCoordinate(board, ref delta, ref manipulationCenter);

		var rect = element.Bounds;
		var rotation = element.Rotation;
		Transformer.Transform(ref rect, ref rotation, delta, manipulationCenter);
		element.Bounds = rect;
		element.Rotation = rotation;
	}

	/// <summary>
	/// 完成操作会话，对于缩放等操作，必须用定时器，否则造成多次激发属性更改事件，影响撤销重做和性能
	/// </summary>
	private void OnCompleteManipulationSession()
	{
		// The session is closed before ManipulationCompleted is raised, so when the filter then
		// deactivates this mode, OnSwitchOff finds no session open.
		CompleteManipulationSession();

		RaiseManipulationCompleted();
	}

	private void RaiseManipulationCompleted()
	{
		ManipulationCompleted?.Invoke(this,EventArgs.Empty);
	}

	private void CompleteManipulationSession()
	{
		var mode = this;
		var board = mode.GetBoard();

		// Without a board the session info is kept, so IsManipulating stays true.
		if (board is null)
		{
			return;
		}

		if (mode.Settings.IsUndoRedoEnabled)
		{
			// An element session ends its operation; a valid slide session records old and new
			// scale and offset as one operation; an invalid session records nothing.
			if (_manipulationInfo.IsSingleElmentManipulation)
			{
				_manipulationInfo.ManipulationElementInfo.Element.EndOperation();
			}
			else if (_manipulationInfo.IsValid)
			{
				IOperation operation =
					new ManipulationGestureOperation(board, _manipulationInfo.OldScale, _manipulationInfo.OldOffset, board.ContentScale, board.ContentOffset);
				board.UndoRedoProvider.Insert(operation);
			}
		}

		// 告诉外界已经操作完了
		board.RaiseEvent(new RoutedEventArgs(ManipulationGestureCompletedEvent));

		// Clearing the info ends the session; the next delta starts a new one.
		_manipulationInfo = null;
	}

	public ManipulationGestureSettings Settings => GetBoard().GetSettings<ManipulationGestureSettings>();

	#region AttachedProperty

	public static void AddManipulationGestureCompletedHandler(
		DependencyObject d,
		RoutedEventHandler handler)
	{
		// 添加处理程序 (AddHandler) 助手
		// 这是用于将路由事件与 UIElement 关联的简单包装器
		if (d is UIElement uiElement)
		{
			// Objects that are not a UIElement are ignored by both helpers.
			uiElement.AddHandler(ManipulationGestureCompletedEvent, handler);
		}
	}

	public static void RemoveManipulationGestureCompletedHandler(
		DependencyObject d,
		RoutedEventHandler handler)
	{
		// 移除处理程序 (RemoveHandler) 助手
		// 这是用于将路由事件与 UIElement 去关联的简单包装器
		if (d is UIElement uiElement)
		{
			uiElement.RemoveHandler(ManipulationGestureCompletedEvent, handler);
		}
	}

	#endregion
}

/// <summary>
/// Per-session state, created on the first delta and dropped when the session closes.
/// </summary>
internal class ManipulationInfo
{
	public bool HasDecidedManipulationType { get; set; }
	public bool HasScalingStarted { get; set; }
	public Dictionary<int, List<TouchPoint>> TracePoints => _tracePoints;

	/// <summary>
	/// A list is added the first time a manipulator Id appears; each call appends one timestamped,
	/// board-relative point per manipulator.
	/// </summary>
	public void RecordPoints(IEnumerable<IManipulator> manipulators, Board board)
	{
		foreach (var manipulator in manipulators)
		{
			if (!TracePoints.ContainsKey(manipulator.Id))
			{
				TracePoints.Add(manipulator.Id, new List<TouchPoint>());
			}

			TracePoints[manipulator.Id].Add(new TouchPoint(DateTime.Now, manipulator.GetPosition(board)));
		}
	}

	public SingleElementManipulationInfo ManipulationElementInfo { get; set; }

	public bool IsSingleElmentManipulation => ManipulationElementInfo is not null;
	public double OldScale { get; set; } = 1;
	public Vector OldOffset { get; set; }

	public bool IsValid { get; set; } = true;

	private readonly Dictionary<int, List<TouchPoint>> _tracePoints = new();
}

/// <summary>
/// Element chosen for a single-element session, with its permitted transforms and rotation taken at
/// decision time.
/// </summary>
internal class SingleElementManipulationInfo
{
	public Element Element { get; set; }
	public PermittedTransforms PermittedTransforms { get; set; }
	public double OriginalRotation { get; set; }
	public bool HasRotatingStarted { get; set; }
}
