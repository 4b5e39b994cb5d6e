using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations;

/// <summary>
/// 光点方式淡入淡出的动画。
/// </summary>
public class DotAnimation : DirectAnimation
{
	/// <summary>
	/// 动画效果的位置。
	/// </summary>
	public AnimationEffect Effect
	{
		get => effect;
		set
		{
			if (effect == value) return;
			effect = value;
			OnPropertyChanged();
		}
	}

	/// <summary>
	/// 光点的大小。
	/// </summary>
	public Size DotSize
	{
		get => dotSize;
		set
		{
			dotSize = value;
			OnPropertyChanged();
		}
	}

	private AnimationEffect effect = AnimationEffect.In;
	private Size dotSize = new(30, 30);
	private Brush currentOpacityMask;
	private bool maskSaved;

	internal DotAnimation()
	{
	}

	/// <summary>
	/// 实例化一个具有指定所有者的 <see cref="DotAnimation"/>。
	/// </summary>
	public DotAnimation(UIElement owner) : base(owner) { }

	/// <summary>
	/// <inheritdoc cref="DirectAnimation.InitializeStoryboard"/>
	/// </summary>
	protected override void InitializeStoryboard()
	{
		var drawing = new DrawingBrush
		{
			ViewportUnits = BrushMappingMode.Absolute,
			Viewport = new Rect(0, 0, DotSize.Width, DotSize.Height),
			ViewboxUnits = BrushMappingMode.Absolute,
			Viewbox = new Rect(-1, -1, 2, 2),
			TileMode = TileMode.Tile,
			Drawing = new GeometryDrawing
			{
				Geometry = new RectangleGeometry(new Rect(0, 0, 1, 1)),
				Brush = new RadialGradientBrush
				{
					GradientStops = new GradientStopCollection
					{
						new GradientStop
						{
							Color = Colors.White,
							Offset = 0.5,
						},
						new GradientStop
						{
							Color = Colors.Transparent,
							Offset = 1,
						},
					},
				},
			},
		};
		if (!maskSaved)
		{
			currentOpacityMask = Owner.OpacityMask;
			maskSaved = true;
		}
		Owner.OpacityMask = drawing;
		// In goes from a 3 by 3 view, where the dot looks small, to a 0.02 square centred
		// on 0.5, where the dot's white core fills the tile.
		var bigRect = Effect == AnimationEffect.In ? new Rect(-1, -1, 3, 3) : new Rect(0.49, 0.49, 0.02, 0.02);
		// Out swaps From and To; the centre 0.49 plus half of 0.02 keeps the tiny view
		// centred at 0.5.
		var smallRect = Effect == AnimationEffect.In ? new Rect(0.49, 0.49, 0.02, 0.02) : new Rect(-1, -1, 3, 3);
		var a1 = new RectAnimation
		{
			Duration = Duration,
			AccelerationRatio = AccelerationRatio,
			DecelerationRatio = DecelerationRatio,
			From = bigRect,
			To = smallRect,
		};
		Storyboard.SetTarget(a1, Owner);
		// Only the Viewbox is animated; DotSize fixes tile size in absolute units, default 30 by
		// 30.
		Storyboard.SetTargetProperty(a1, new("OpacityMask.(DrawingBrush.Viewbox)"));

		CustomStoryboard.Children.Clear();
		CustomStoryboard.Children.Add(a1);
	}

	/// <summary>
	/// <inheritdoc cref="DirectAnimation.OnCompleted"/>
	/// </summary>
	protected override void OnCompleted()
	{
		Owner.BeginAnimation(UIElement.OpacityMaskProperty, null);
		Owner.OpacityMask = currentOpacityMask;
		maskSaved = false;
		base.OnCompleted();
	}

	/// <summary>
	/// <inheritdoc cref="DirectAnimation.GetSaveInfoData"/>
	/// </summary>
	/// <returns></returns>
	protected override AnimationSaveInfo GetSaveInfoData()
	{
		var info = base.GetSaveInfoData();
		info.Effect = Effect;
		return info;
	}

	/// <summary>
	/// <inheritdoc cref="DirectAnimation.SetSaveInfoData"/>
	/// </summary>
	/// <param name="saveInfo"></param>
	protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
	{
		if (saveInfo.Effect is { } effect)
		{
			Effect = effect;
		}
		base.SetSaveInfoData(saveInfo);
	}
}
