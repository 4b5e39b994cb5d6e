/*
 * Moves the owner by animating a TranslateTransform along a polyline through PathPoints.
 * InitializeStoryboard puts a copy of the current render transform and a new translation into a
 * group, builds one path geometry and drives the translation's X and Y from it with two path
 * animations. Completion puts the copied transform back.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Sytazo.Paint.Effect.Animations
{
	/// <summary>
	/// 路径动画
	/// </summary>
	public abstract class PathAnimation : DirectAnimation
	{
		internal PathAnimation()
		{
			PathPoints = new PointCollection();
		}

		protected PathAnimation(UIElement owner) : base(owner)
		{
			PathPoints = new PointCollection();
		}

		public PointCollection PathPoints { get; set; }

		protected override void InitializeStoryboard()
		{
			// An empty point list cannot form a path, so Begin fails with an exception before it
			// changes the owner.
			if (!PathPoints.Any())
			{
				throw new Exception();
			}

			_oldTransform = Owner.RenderTransform.Clone();
			var newTransform = new TranslateTransform();
			var transformGroup = new TransformGroup();
			transformGroup.Children.Add(_oldTransform);
			transformGroup.Children.Add(newTransform);
			Owner.RenderTransform = transformGroup;

			var pathGeometry = new PathGeometry();
			var pointsSegment = new PolyLineSegment { Points = PathPoints };
			// The figure's start point is left at its default (0,0), so the movement begins at the
			// element's own position and then runs through each point in order.
			var pathFigure = new PathFigure();
			pathFigure.Segments.Add(pointsSegment);
			pathGeometry.Figures.Add(pathFigure);

			var doubleAnimationX = new DoubleAnimationUsingPath { PathGeometry = pathGeometry };
			var doubleAnimationY = new DoubleAnimationUsingPath { PathGeometry = pathGeometry, Source = PathAnimationSource.Y };

			Storyboard.SetTarget(doubleAnimationX, Owner);
			Storyboard.SetTargetProperty(doubleAnimationX, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(TranslateTransform.X)"));

			Storyboard.SetTarget(doubleAnimationY, Owner);
			Storyboard.SetTargetProperty(doubleAnimationY, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(TranslateTransform.Y)"));

			CustomStoryboard.Children.Clear();
			CustomStoryboard.Children.Add(doubleAnimationX);
			CustomStoryboard.Children.Add(doubleAnimationY);
		}

		protected override void OnCompleted()
		{
			Owner.BeginAnimation(UIElement.RenderTransformProperty, null);
			Owner.RenderTransform = _oldTransform;
			base.OnCompleted();
		}

		private Transform _oldTransform;
	}
}
