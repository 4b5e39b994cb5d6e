/*
 * Animates the zoom and pan of a Board, with one animator per board kept in an attached property.
 * While an animation runs, the board's ContentScale and ContentOffset stay fixed. Instead, a
 * ScaleShaderEffect that renders a VisualBrush of the current slide is scaled and shifted. The
 * nested AnimatedScaleOffsetObject drives a storyboard and reports absolute scale and offset
 * values, which are converted here into values relative to the shader. On completion the targets
 * are committed to the board and the effect is removed; the view may then snap to auto-fit or be
 * nudged back over the content.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Shaders;
using Sytazo.Windows.Mathematics;
using Sytazo.Windows.Threading;

namespace Sytazo.Paint.Features.Controls.Navigation.AttractiveSpotTranslator;

public class BoardZoomAnimator
{
	/// <summary>
	/// Attached property holding the board's animator; GetZoomAnimator fills it on first request.
	/// </summary>
	public static readonly DependencyProperty ZoomAnimatorProperty = DependencyProperty.RegisterAttached("ZoomAnimator", typeof(BoardZoomAnimator), typeof(BoardZoomAnimator), new PropertyMetadata());

	private readonly Board _board;

	private readonly BoardBoundsCalculator _boundsCalculator;

	private readonly AnimatedScaleOffsetObject _animatedObject;

	/// <summary>
	/// Scale the running animation is heading to, or null when idle. CurrentScale and CurrentOffset
	/// prefer the targets, so chained moves build on where the view will end rather than where it
	/// is now.
	/// </summary>
	private double? _targetScale;

	private Vector? _targetOffset;

	public event Action? AnimationStarted;

	private ScaleShaderEffect? _scaleShaderEffect;

	public const double AutoFitThreshold = 0.01;

	/// <summary>
	/// Scale reported by AutoFitScale when the board has no Viewbox.
	/// </summary>
	private const double DefaultScale = 1.0;

	/// <summary>
	/// Created on first use and reused for every animation, with its centre fixed at (0,0).
	/// </summary>
	private ScaleShaderEffect ScaleShaderEffect => _scaleShaderEffect ?? (_scaleShaderEffect = new ScaleShaderEffect
	{
		Center = new Point(0.0, 0.0)
	});

	public static void SetZoomAnimator(Board board, BoardZoomAnimator value)
	{
		board.SetValue(ZoomAnimatorProperty, value);
	}

	/// <summary>
	/// Creates and attaches an animator the first time a board is asked for, so later calls return
	/// the same instance.
	/// </summary>
	public static BoardZoomAnimator GetZoomAnimator(Board board)
	{
		if (!(board.GetValue(ZoomAnimatorProperty) is BoardZoomAnimator boardZoomAnimator))
		{
			boardZoomAnimator = new BoardZoomAnimator(board);
			board.SetValue(ZoomAnimatorProperty, boardZoomAnimator);
		}
		return boardZoomAnimator;
	}

	public double AutoFitScale => _board.Viewbox?.AutoFitScaleFactor ?? DefaultScale;

	public Vector AutoFitCenterOffset => _board.Viewbox?.AutoFitCenterOffset ?? default(Vector);

	/// <summary>
	/// Auto-centre offset for the scale the board will end at: the pending target while animating,
	/// otherwise ContentScale.
	/// </summary>
	public Vector AutoCenterOffset => _board.Viewbox.GetAutoCenterOffset(_targetScale ?? _board.ContentScale);

	public double CurrentScale => _targetScale ?? _board.ContentScale;

	public Vector CurrentOffset => _targetOffset ?? _board.ContentOffset;

	public bool IsAnimating
	{
		get
		{
			if (_targetScale.HasValue)
			{
				return _targetOffset.HasValue;
			}
			return false;
		}
	}

	/// <summary>
	/// Absolute scale now on screen: the committed ContentScale times the shader's relative scale,
	/// e.g. 2 × 1.5 = 3.
	/// </summary>
	public double AnimatingScale => _board.ContentScale * ScaleShaderEffect.Scale;

	/// <summary>
	/// Absolute offset now on screen. The shader offset is stored as a fraction of the board's
	/// size, so it is turned back into pixels, scaled and combined with ContentOffset;
	/// OnOffsetAnimated performs the inverse.
	/// </summary>
	public Vector AnimatingOffset => (new Vector(ScaleShaderEffect.Offset.X * _board.ActualWidth, ScaleShaderEffect.Offset.Y * _board.ActualHeight) * ScaleShaderEffect.Scale + _board.ContentOffset) * ScaleShaderEffect.Scale;

	private BoardZoomAnimator(Board board)
	{
		_board = board;
		_boundsCalculator = new BoardBoundsCalculator(board);
		_animatedObject = new AnimatedScaleOffsetObject(OnScaleAnimated, OnOffsetAnimated, OnAnimateCompleted);
	}

	private void OnScaleAnimated(double d)
	{
		// Makes the animated absolute scale relative to the committed one: with ContentScale 2 and
		// an animated 3, the shader scale becomes 1.5.
		ScaleShaderEffect.Scale = d / _board.ContentScale;
	}

	private void OnOffsetAnimated(Vector v)
	{
		// Inverts AnimatingOffset using the shader scale currently set. Example: scale 2,
		// ContentOffset (10,0), v (40,0), width 100: 40/2−10 = 10, /2 = 5, /100 = 0.05, and
		// AnimatingOffset gives back (0.05·100·2+10)·2 = 40.
		Vector vector = v / ScaleShaderEffect.Scale - _board.ContentOffset;
		vector /= ScaleShaderEffect.Scale;
		ScaleShaderEffect.Offset = new Vector(vector.X / _board.ActualWidth, vector.Y / _board.ActualHeight);
	}

	/// <summary>
	/// If the animation landed on the auto-fit scale from a different scale, with the offset within
	/// 16 px of the auto-fit centre, the board switches to AutoFit fitting. Otherwise it commits
	/// the result and pulls any content that left the view back into sight.
	/// </summary>
	private void OnAnimateCompleted()
	{
		if (_targetScale.HasValue && _targetOffset.HasValue)
		{
			double autoFitScale = AutoFitScale;
			Vector autoFitCenterOffset = AutoFitCenterOffset;
			Vector animatingOffset = AnimatingOffset;
			if (Nearly.Equals(autoFitScale, _targetScale.Value, 1E-05) && !Nearly.Equals(_board.ContentScale, _targetScale.Value, 1E-05) && Nearly.Equals(animatingOffset, autoFitCenterOffset, 16.0))
			{
				ApplyAnimationResult();
				_board.ContentFitting = FittingMode.AutoFit;
			}
			else
			{
				ApplyAnimationResult();
				// The nudge is skipped while the slide's transformer is mid-transform.
				if (!Transformer.GetTransformer(_board.CurrentSlide).IsTransforming)
				{
					// Queued at Input priority after the commit, so RecycleArea measures the board
					// at its committed scale and offset. Only a correction beyond the 2-unit
					// tolerance starts a new animated move.
					_board.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
					{
						Vector vector = _boundsCalculator.RecycleArea();
						if (!Nearly.Equals(vector, default(Vector), 2.0))
						{
							MoveToAnimatedly(vector);
						}
					}));
				}
			}
		}
	}

	/// <summary>
	/// Does nothing unless both targets are set. Clearing them makes IsAnimating false, and the
	/// shader is reset to identity before it is detached.
	/// </summary>
	private void ApplyAnimationResult()
	{
		if (_targetScale.HasValue && _targetOffset.HasValue)
		{
			_board.ContentScale = _targetScale.Value;
			_board.ContentOffset = _targetOffset.Value;
			_targetScale = null;
			_targetOffset = null;
			ScaleShaderEffect.Scale = 1.0;
			ScaleShaderEffect.Offset = default(Vector);
			_board.Effect = null;
		}
	}

	/// <summary>
	/// Immediate zoom about the board's middle, with no shader or animation.
	/// </summary>
	public void ScaleTo(double scale)
	{
		UpdateScaleWithOffset(_board.ContentScale, scale, delegate(double s, Vector v)
		{
			_board.ContentScale = s;
			_board.ContentOffset = v;
		});
	}

	public void ScaleToAnimatedly(double scale)
	{
		// Skips requests that would change nothing: while animating, when the pending target
		// already equals scale; when idle, when ContentScale already does. The overload with a
		// centre uses the same test.
		if ((!_targetScale.HasValue || !Nearly.Equals(_targetScale.Value, scale, 1E-05)) && (_targetScale.HasValue || !Nearly.Equals(_board.ContentScale, scale, 1E-05)))
		{
			this.AnimationStarted?.Invoke();
			UpdateScaleWithOffset(_board.ContentScale, scale, StartAnimate);
		}
	}

	public void ScaleToAnimatedly(double scale, Point center)
	{
		if ((!_targetScale.HasValue || !Nearly.Equals(_targetScale.Value, scale, 1E-05)) && (_targetScale.HasValue || !Nearly.Equals(_board.ContentScale, scale, 1E-05)))
		{
			this.AnimationStarted?.Invoke();
			UpdateScaleWithOffset(_board.ContentScale, scale, center, StartAnimate);
		}
	}

	public void MoveTo(Vector offset)
	{
		_board.ContentOffset = offset;
	}

	/// <summary>
	/// Animated pan that holds the scale at what is on screen now, passing it as both start and
	/// end, so an in-flight zoom stops where it is. Unlike the scale methods, it does not raise
	/// AnimationStarted.
	/// </summary>
	public void MoveToAnimatedly(Vector offset)
	{
		if ((!_targetOffset.HasValue || !Nearly.Equals(_targetOffset.Value, offset, 1E-05)) && (_targetOffset.HasValue || !Nearly.Equals(_board.ContentOffset, offset, 1E-05)))
		{
			double animatingScale = AnimatingScale;
			ApplyBoardEffect();
			_targetScale = animatingScale;
			_targetOffset = offset;
			_animatedObject.Animate(animatingScale, animatingScale, AnimatingOffset, offset);
		}
	}

	/// <summary>
	/// Animates when either the scale or the offset differs from its pending target, or from the
	/// board's current value when idle; it does not raise AnimationStarted.
	/// </summary>
	public void Animate(double scale, Vector offset)
	{
		if ((_targetScale.HasValue && !Nearly.Equals(_targetScale.Value, scale, 1E-05) || (!_targetScale.HasValue && !Nearly.Equals(_board.ContentScale, scale, 1E-05))) || (_targetOffset.HasValue && !Nearly.Equals(_targetOffset.Value, offset, 1E-05)) || (!_targetOffset.HasValue && !Nearly.Equals(_board.ContentOffset, offset, 1E-05)))
		{
			StartAnimate(scale, offset);
		}
	}

	private void UpdateScaleWithOffset(double oldScale, double newScale, Action<double, Vector> update)
	{
		UpdateScaleWithOffset(oldScale, newScale, null, update);
	}

	/// <summary>
	/// Finds the offset that keeps an anchor fixed on screen: newOffset = c − (new/old)·(c −
	/// offset), where c is the given centre or the board's middle. Example: offset 0, c 100 and
	/// scale 1→2 give −100, so content at 100 now draws at 200 − 100 = 100.
	/// </summary>
	private void UpdateScaleWithOffset(double oldScale, double newScale, Point? center, Action<double, Vector> update)
	{
		double x = _board.ContentOffset.X;
		double y = _board.ContentOffset.Y;
		double centerX;
		double centerY;
		if (!center.HasValue)
		{
			centerX = _board.ActualWidth / 2.0;
			centerY = _board.ActualHeight / 2.0;
		}
		else
		{
			centerX = center.Value.X;
			centerY = center.Value.Y;
		}
		Vector newOffset = new Vector(centerX - newScale / oldScale * (centerX - x), centerY - newScale / oldScale * (centerY - y));
		update(newScale, newOffset);
	}

	/// <summary>
	/// Starts from the on-screen AnimatingScale and AnimatingOffset, so retargeting mid-animation
	/// continues from what is shown.
	/// </summary>
	private void StartAnimate(double toScale, Vector toOffset)
	{
		ApplyBoardEffect();
		_targetScale = toScale;
		_targetOffset = toOffset;
		_animatedObject.Animate(AnimatingScale, toScale, AnimatingOffset, toOffset);
	}

	/// <summary>
	/// Installs the shader only when no animation is running, so retargeting reuses the existing
	/// brush and bounds.
	/// </summary>
	private void ApplyBoardEffect()
	{
		if (!IsAnimating)
		{
			FrameworkElement currentSlide = _board.CurrentSlide;
			Size size = new Size(currentSlide.Width, currentSlide.Height);
			// The board's visible area in slide coordinates, then normalized by slide size; e.g. a
			// 1000×500 slide showing (0,0)–(500,250) yields (0,0,0.5,0.5).
			Rect screenRect = new Rect(_board.TranslatePoint(default(Point), currentSlide), _board.TranslatePoint(new Point(_board.ActualWidth, _board.ActualHeight), currentSlide));
			screenRect.Scale(1.0 / size.Width, 1.0 / size.Height);
			ScaleShaderEffect scaleShaderEffect = ScaleShaderEffect;
			// Brush of the whole slide in absolute units, given to the shader as its input
			// together with those normalized bounds.
			VisualBrush slideBrush = new VisualBrush(currentSlide)
			{
				Viewbox = new Rect(size)
			};
			slideBrush.ViewboxUnits = BrushMappingMode.Absolute;
			scaleShaderEffect.Virtual = slideBrush;
			ScaleShaderEffect.VirtualBounds = screenRect;
			_board.Effect = ScaleShaderEffect;
		}
	}

	/// <summary>
	/// Runs a 0.3 s circle ease-out storyboard over two dependency properties and reports each tick
	/// as absolute scale and offset through its callbacks.
	/// </summary>
	private class AnimatedScaleOffsetObject : DependencyObject
	{
		private static readonly DependencyProperty AnimatedScaleProperty;

		private static readonly DependencyProperty AnimatedOffsetProperty;

		private readonly Action<double> _onScaleChanged;

		private readonly Action<Vector> _onOffsetChanged;

		private readonly Action _onCompleted;

		private static readonly TimeSpan AnimationDuration;

		private static readonly IEasingFunction AnimationEasing;

		private readonly Storyboard _storyboard;

		private readonly DispatcherTask _completionTask;

		private readonly DispatcherRequiring _completedRequiring;

		private double AnimatedScale
		{
			get
			{
				return (double)GetValue(AnimatedScaleProperty);
			}
			set
			{
				SetValue(AnimatedScaleProperty, value);
			}
		}

		private Vector AnimatedOffset
		{
			get
			{
				return (Vector)GetValue(AnimatedOffsetProperty);
			}
			set
			{
				SetValue(AnimatedOffsetProperty, value);
			}
		}

		public AnimatedScaleOffsetObject(Action<double> onScaleChanged, Action<Vector> onOffsetChanged, Action onCompleted)
		{
			_onScaleChanged = onScaleChanged;
			_onOffsetChanged = onOffsetChanged;
			_onCompleted = onCompleted;
			VectorAnimation vectorAnimation = new VectorAnimation
			{
				Duration = new Duration(AnimationDuration),
				EasingFunction = AnimationEasing
			};
			Storyboard.SetTarget(vectorAnimation, this);
			Storyboard.SetTargetProperty(vectorAnimation, new PropertyPath("AnimatedOffset"));
			DoubleAnimation scaleAnimation = new DoubleAnimation
			{
				Duration = new Duration(AnimationDuration),
				EasingFunction = AnimationEasing
			};
			Storyboard.SetTarget(scaleAnimation, this);
			Storyboard.SetTargetProperty(scaleAnimation, new PropertyPath("AnimatedScale"));
			_storyboard = new Storyboard();
			// The scale animation is child 0 and the offset animation child 1; Animate and
			// OnStoryboardCompleted index the children by these positions.
			_storyboard.Children.Add(scaleAnimation);
			_storyboard.Children.Add(vectorAnimation);
			// Values are forwarded on every time tick and once more on completion.
			scaleAnimation.CurrentTimeInvalidated += OnAnimatedScaleValueUpdated;
			scaleAnimation.Completed += OnAnimatedScaleValueUpdated;
			vectorAnimation.CurrentTimeInvalidated += OnAnimatedOffsetValueUpdated;
			vectorAnimation.Completed += OnAnimatedOffsetValueUpdated;
			// Timed to the animation length and restarted by Animate on each run; it calls
			// OnStoryboardCompleted.
			_completionTask = new DispatcherTask(AnimationDuration.TotalMilliseconds, OnStoryboardCompleted);
			_completedRequiring = new DispatcherRequiring(InvokeCompleted, DispatcherPriority.Input);
		}

		/// <summary>
		/// Sets each start value directly on its property before setting its To, then stops and
		/// restarts the storyboard. A null target leaves that animation's previous To in place;
		/// when both are null nothing starts.
		/// </summary>
		public void Animate(double fromScale, double? toScale, Vector fromOffset, Vector? toOffset)
		{
			if (toScale.HasValue)
			{
				AnimatedScale = fromScale;
				((DoubleAnimation)_storyboard.Children[0]).To = toScale;
			}
			if (toOffset.HasValue)
			{
				AnimatedOffset = fromOffset;
				((VectorAnimation)_storyboard.Children[1]).To = toOffset;
			}
			if (toScale.HasValue || toOffset.HasValue)
			{
				_storyboard.Stop();
				_completionTask.Restart();
				_storyboard.Begin();
			}
		}

		private void OnAnimatedScaleValueUpdated(object sender, EventArgs e)
		{
			// Ticks pass through only once the completion task has started, which Animate arranges
			// before Begin.
			if (_completionTask.HasStarted)
			{
				_onScaleChanged?.Invoke(AnimatedScale);
			}
		}

		private void OnAnimatedOffsetValueUpdated(object sender, EventArgs e)
		{
			if (_completionTask.HasStarted)
			{
				_onOffsetChanged?.Invoke(AnimatedOffset);
			}
		}

		/// <summary>
		/// If an animated value has not reached its target within 1e-5, the exact target is pushed
		/// so the last frame lands on it. The completion callback is then requested at Input
		/// priority.
		/// </summary>
		private void OnStoryboardCompleted()
		{
			double? toScale = ((DoubleAnimation)_storyboard.Children[0]).To;
			if (toScale.HasValue && !Nearly.Equals(AnimatedScale, toScale.Value, 1E-05))
			{
				_onScaleChanged?.Invoke(toScale.Value);
			}
			Vector? toOffset = ((VectorAnimation)_storyboard.Children[1]).To;
			if (toOffset.HasValue && !Nearly.Equals(AnimatedOffset, toOffset.Value, 1E-05))
			{
				_onOffsetChanged?.Invoke(toOffset.Value);
			}
			if (_onCompleted != null)
			{
				_completedRequiring.Require();
			}
		}

		private void InvokeCompleted()
		{
			if (_onCompleted != null)
			{
				// Posted again to the dispatcher, so the completion callback runs after the
				// current dispatcher work.
				base.Dispatcher.BeginInvoke(_onCompleted);
			}
		}

		/// <summary>
		/// The shared duration also times _completionTask.
		/// </summary>
		static AnimatedScaleOffsetObject()
		{
			AnimatedScaleProperty = DependencyProperty.Register("AnimatedScale", typeof(double), typeof(AnimatedScaleOffsetObject), new PropertyMetadata(0.0));
			AnimatedOffsetProperty = DependencyProperty.Register("AnimatedOffset", typeof(Vector), typeof(AnimatedScaleOffsetObject), new PropertyMetadata(default(Vector)));
			AnimationDuration = TimeSpan.FromSeconds(0.3);
			AnimationEasing = new CircleEase
			{
				EasingMode = EasingMode.EaseOut
			};
		}
	}
}
