/*
 * Applies move, rotate and resize gestures from a selection edit box to a set of elements, leaving
 * out locked ones. StartTransform records the starting box, angle and gesture kind. It also
 * snapshots each element's bounds, rotation, and render-transform scale and rotation into attached
 * dependency properties. The PerformTransform overloads only compute DesiredBounds and
 * DesiredRotation from that start state. Apply then writes new bounds or rotations onto the
 * elements, working from the snapshots so repeated calls during a drag do not pile up, and
 * CompleteTransform clears the snapshots again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.Mathematics;
using Sytazo.Windows.Mathematics.Geometries;
using Geometry2D = Sytazo.Windows.Mathematics.Geometries.Geometry2D;

namespace Sytazo.Paint.Framework 
{
  /// <summary>
  /// 表示图元编辑框可以应用到的图元变换功能。
  /// </summary>
  public sealed class ElementsTransformer : ITransformAdapter
  {

    /// <summary>
    /// 初始化 <see cref="ElementsTransformer"/> 类的新实例。
    /// </summary>
    /// <param name="container">图元的容器。</param>
    /// <param name="elements">应用变换的图元列表。</param>
    public ElementsTransformer(DependencyObject container, IList<Element> elements)
    {
      Container = container;
      // When any element is locked, a filtered array of only the unlocked ones is kept; otherwise
      // the caller's list object itself is stored, so later changes to that list show through
      // Elements.
      Elements = elements.Any(x => x.GetIsLocked()) ?
        elements.Where(x => !x.GetIsLocked()).ToArray() :
        elements;
    }

    internal DependencyObject Container { get; }

    /// <summary>
    /// 获取当前变换操作的图元列表。
    /// </summary>
    /// <value>变换操作的图元列表。</value>
    public IList<Element> Elements { get; }

    /// <summary>
    /// 当变换操作开始时所获取到的，当前选择集合的边框坐标信息。
    /// </summary>
    public Rect Bounds =>
      Elements.Count == 1 ? Elements[0].Bounds : Elements.TransformedBounds();

    /// <summary>
    /// A multi-element selection reports 0, so its box is treated as unrotated and rotation changes
    /// start from 0.
    /// </summary>
    public double Rotation => Elements.Count == 1 ? Elements[0].Rotation : 0;

    /// <summary>
    /// 操作后的期望的边框区域。
    /// </summary>
    public Rect DesiredBounds { get; private set; }

    /// <summary>
    /// 当前变换操作的期望目标角度。
    /// </summary>
    public double DesiredRotation { get; private set; }

    /// <summary>
    /// Gesture kind taken from the start event; Apply chooses its branch from this, not from
    /// anything it is passed.
    /// </summary>
    private TransformBehavior transformBehavior;
    /// <summary>
    /// Box and angle at the start; every PerformTransform overload derives the desired values from
    /// these rather than from the previous call.
    /// </summary>
    private Rect originBounds;
    private double originAngle;
    /// <summary>
    /// Guards Apply so it does nothing before StartTransform or after CompleteTransform.
    /// </summary>
    private bool isTransformStarted;

    /// <summary>
    /// Uses the live Bounds and Rotation as the origin; the internal overload lets a caller supply
    /// an origin of its own.
    /// </summary>
    public void StartTransform(TransformRoutedEventArgs args) => StartTransform(Bounds, Rotation, args);

    internal void StartTransform(Rect originBounds, double originAngle, TransformRoutedEventArgs args)
    {
      transformBehavior = args.PrimaryBehavior;
      this.originBounds = originBounds;
      this.originAngle = originAngle;
      
      // Snapshots are taken once here so Apply can compute every frame from the starting state;
      // without them the Get helpers would take them lazily at the first Apply, from
      // already-changed elements.
      foreach (var element in Elements)
      {
        InitElementTransformingBoundsAndRotationInfo(element);
        InitElementOriginTransformScaleAndRotationInfo(element);
      }
      isTransformStarted = true;
    }

    public void CompleteTransform(TransformRoutedEventArgs args)
    {
      foreach (var element in Elements)
      {
        var dependencyObject = (DependencyObject)element;
        // Dropping both attached values means the next start takes fresh snapshots from the
        // elements' current state.
        dependencyObject.ClearValue(TransformingLayoutInfoProperty);
        dependencyObject.ClearValue(OriginTransformProperty);
      }

      isTransformStarted = false;
    }

    public void PerformTransform(Rect targetBounds, object[] args)
    {
      // A rectangle target replaces the box while the angle stays at its starting value.
      DesiredBounds = targetBounds;
      DesiredRotation = originAngle;
    }

    public void PerformTransform(Vector movedOffset, object[] args)
    {
      // Offsets are cumulative from the start: the local copy is moved and originBounds stays as
      // it was, e.g. origin (10,10,50,50) with offset (5,-2) gives (15,8,50,50).
      var oBounds = originBounds;
      oBounds.Offset(movedOffset);
      DesiredBounds = oBounds;
      DesiredRotation = originAngle;
    }

    public void PerformTransform(double angle, object[] args)
    {
      // The angle is relative to the start; e.g. originAngle 30 and angle 15 set DesiredRotation
      // to 45.
      var delta = originAngle + angle;
      DesiredBounds = originBounds;
      DesiredRotation = delta;
    }

    public void Apply(Rect finalBounds, double finalRotation)
    {
      if (!isTransformStarted) return;

      var oldBounds = originBounds;
      var newBounds = finalBounds;
      var newRotation = finalRotation;
      // Manipulate and Manual share the scaling branch; behaviors not listed change nothing.
      switch (transformBehavior)
      {
        // Does nothing; the Rotate and scale branches jump here only to leave the switch.
        case TransformBehavior.Secondary:
          break;

        /* 平移。 */
        case TransformBehavior.Translate:
          {
            //delta 为相对于画布的偏移量
            var delta = newBounds.Location - oldBounds.Location;
            // The location difference is a canvas offset; ApplyForTranslation maps it into each
            // element's own space.
            ApplyForTranslation(delta);
            break;
          }

        /* 旋转。 */
        case TransformBehavior.Rotate:
          {
            foreach (var element in Elements)
            {
              //delta 为相对于容器的旋转角度
              double delta = GetElementTransformingBoundsAndRotationInfo(element).Rotation + (newRotation - originAngle) - element.Rotation;
              element.RotateAtOrigin(delta);
            }
            goto case TransformBehavior.Secondary;
          }


        /* 缩放。 */
        case TransformBehavior.ScaleLeftCenter:
        case TransformBehavior.ScaleTopLeft:
        case TransformBehavior.ScaleTopCenter:
        case TransformBehavior.ScaleTopRight:
        case TransformBehavior.ScaleRightCenter:
        case TransformBehavior.ScaleBottomRight:
        case TransformBehavior.ScaleBottomCenter:
        case TransformBehavior.ScaleBottomLeft:
        case TransformBehavior.Manipulate:
        case TransformBehavior.Manual:
          {
            foreach (var element in Elements)
            {
              /* 计算图元旋转变换前的比例关系。 */
              var elementBounds = GetElementTransformingBoundsAndRotationInfo(element).Bounds;
              // Element position and size as fractions of the starting box; e.g. box (0,0,100,100)
              // and element (25,50,50,25) give (0.25,0.5,0.5,0.25).
              var factor = new Rect((elementBounds.X - oldBounds.X) / oldBounds.Width,
                (elementBounds.Y - oldBounds.Y) / oldBounds.Height,
                elementBounds.Width / oldBounds.Width,
                elementBounds.Height / oldBounds.Height);

              /* 由新的画布矩形变换得到图元的新矩形。 */
              var desiredBounds = new Rect(newBounds.X + newBounds.Width * factor.X,
                newBounds.Y + newBounds.Height * factor.Y,
                newBounds.Width * factor.Width,
                newBounds.Height * factor.Height);

              // The fractions were mapped onto the new box, so a new box (0,0,200,100) turns the
              // example element into (50,50,100,25); the minimum size then limits how small it can
              // get.
              var minSize = GetMinimumSizeByPermittedTransforms(element);
              desiredBounds = ExpandBounds(elementBounds, desiredBounds, transformBehavior, minSize);

              // A zero-width starting box makes the X fractions divide by zero, so the element
              // keeps its own X and width; a zero-width element keeps zero width but follows the
              // new X. The height checks below do the same vertically.
              if (Nearly.Equals(oldBounds.Width, 0))
              {
                desiredBounds = new Rect(elementBounds.X, desiredBounds.Y, elementBounds.Width, desiredBounds.Height);
              }
              else if (Nearly.Equals(elementBounds.Width, 0))
              {
                desiredBounds = new Rect(desiredBounds.X, desiredBounds.Y, elementBounds.Width, desiredBounds.Height);
              }
              if (Nearly.Equals(oldBounds.Height, 0))
              {
                desiredBounds = new Rect(desiredBounds.X, elementBounds.Y, desiredBounds.Width, elementBounds.Height);
              }
              else if (Nearly.Equals(elementBounds.Height, 0))
              {
                desiredBounds = new Rect(desiredBounds.X, desiredBounds.Y, desiredBounds.Width, elementBounds.Height);
              }
              element.Bounds = desiredBounds;
            }
            goto case TransformBehavior.Secondary;
          }
        default:
          break;
      }
    }

    /// <summary>
    /// 根据图元允许的变换，获取图元在缩放时需要保持的最小尺寸。
    /// </summary>
    private Size GetMinimumSizeByPermittedTransforms(Element element)
    {
      // The base minimum comes from TransformHelper; ratio-locked elements then get a minimum in
      // their own proportions.
      var minSize = TransformHelper.GetTransformMinimumSize(element);

      var permitted = element.GetPermittedTransform();
      var elementSize = element.Bounds.Size;
      if (permitted.HasFlag(PermittedTransforms.FixedRatioByDefaultFlag) ||
          permitted.HasFlag(PermittedTransforms.FixedRatioFlag))
      {
        // Each base is the minimum as a fraction of the element's size, and the larger one picks
        // the dimension passed to the uniform setter; e.g. a 20x20 minimum on a 100x50 element
        // gives 0.2 and 0.4, so the height is set to 20.
        var xBase = minSize.Width / element.Width;
        var yBase = minSize.Height / element.Height;
        if (xBase > yBase)
          minSize = elementSize.UniformSetWidth(minSize.Width);
        else
          minSize = elementSize.UniformSetHeight(minSize.Height);
      }
      return minSize;
    }

    /// <summary>
    /// 扩大期望边界，使得图元在缩放之后不会小于其最小尺寸。
    /// </summary>
    private Rect ExpandBounds(Rect bounds, Rect desiredBounds, TransformBehavior behavior, Size minSize)
    {
      // The helpers return the larger of the desired and minimum size, so a box can grow freely
      // but not shrink below the minimum.
      double minWidth()
      {
        return desiredBounds.Width > minSize.Width ? desiredBounds.Width : minSize.Width;
      }
      double minHeight()
      {
        return desiredBounds.Height > minSize.Height ? desiredBounds.Height : minSize.Height;
      }

      // Only Width and Height are raised; X and Y stay as computed, so extra size extends right
      // and down whichever handle is dragged. Corner handles clamp both sizes, edge handles only
      // the one they move, and other behaviors are left as they are.
      switch (behavior)
      {
        case TransformBehavior.ScaleBottomLeft:
          desiredBounds.Width = minWidth();
          desiredBounds.Height = minHeight();
          break;
        case TransformBehavior.ScaleLeftCenter:
          desiredBounds.Width = minWidth();
          break;
        case TransformBehavior.ScaleTopLeft:
          desiredBounds.Width = minWidth();
          desiredBounds.Height = minHeight();
          break;
        case TransformBehavior.ScaleTopCenter:
          desiredBounds.Height = minHeight();
          break;
        case TransformBehavior.ScaleTopRight:
          desiredBounds.Width = minWidth();
          desiredBounds.Height = minHeight();
          break;
        case TransformBehavior.ScaleRightCenter:
          desiredBounds.Width = minWidth();
          break;
        case TransformBehavior.ScaleBottomRight:
          desiredBounds.Height = minHeight();
          desiredBounds.Width = minWidth();
          break;
        case TransformBehavior.ScaleBottomCenter:
          desiredBounds.Height = minHeight();
          break;
        default:
          break;
      }
      return desiredBounds;
    }

    private void ApplyForTranslation(Vector offset)
    {
      foreach (var element in Elements)
      {
        // Render-transform snapshot from the start, or one taken now if none was stored.
        var layoutInfo = GetElementOriginTransformScaleAndRotationInfo(element);

        var userTransformMatrix = Matrix.Identity;
        // The stored rotation is the inverse of the render rotation, so rotating and then dividing
        // by the scale turns the canvas offset into the element's own units; e.g. a 90° render
        // rotation is stored as -90 and, with scale (2,2), turns (10,0) into (0,-5).
        userTransformMatrix.Rotate(layoutInfo.Rotation);
        var userTransform = userTransformMatrix.Transform(offset);
        userTransform = new Vector(userTransform.X / layoutInfo.Scale.X, userTransform.Y / layoutInfo.Scale.Y);

        // Offsetting the start snapshot, not the current bounds, keeps the offset measured from
        // the start of the gesture.
        var originBounds = GetElementTransformingBoundsAndRotationInfo(element).Bounds;
        originBounds.Offset(userTransform);

        element.Bounds = originBounds;
      }
    }

    /// <summary>
    /// Matrix is a struct, so rotating the parameter here leaves the caller's value untouched.
    /// </summary>
    private static (Vector Scale, double Rotation) GetTransform(Matrix matrix)
    {
      var vNorth = new Vector(0, 1);

      // Angle that carries the transformed up axis back to (0,1), which is the negative of the
      // matrix's rotation: a 90° rotation yields -90.
      var rotation = Vector.AngleBetween(matrix.Transform(vNorth), vNorth);

      // Rotating by that angle cancels the rotation, so the remaining matrix carries the scale.
      matrix.Rotate(rotation);

      // The unit square's transformed width and height are the X and Y scale factors, e.g. (2,3)
      // for a plain 2 by 3 scale; translation does not change them.
      var rootBounds = new Rect(0, 0, 1, 1);
      var transformedBounds = rootBounds;
      transformedBounds.Transform(matrix);

      return (new Vector(transformedBounds.Width / rootBounds.Width, transformedBounds.Height / rootBounds.Height), rotation);
    }

    private static ElementScaleAndRotationInfo InitElementOriginTransformScaleAndRotationInfo(Element element)
    {
      // The element's render transform as a matrix; its scale and inverse rotation become the
      // element's origin snapshot.
      var (scale, rotation) = GetTransform(element.RenderTransform.Value);
      var value = new ElementScaleAndRotationInfo(scale, rotation);
      SetElementOriginTransformScaleAndRotationInfo(element, value);
      return value;
    }

    private static ElementBoundsAndRotationInfo InitElementTransformingBoundsAndRotationInfo(Element element)
    {
      var value = new ElementBoundsAndRotationInfo(element.Bounds, element.Rotation);
      SetElementTransformingBoundsAndRotationInfo(element, value);
      return value;
    }

    private static void SetElementTransformingBoundsAndRotationInfo(Element element, ElementBoundsAndRotationInfo value)
    {
      element.SetValue(TransformingLayoutInfoProperty, value);
    }

    private static ElementBoundsAndRotationInfo GetElementTransformingBoundsAndRotationInfo(Element element)
    {
      // The attached value defaults to null, in which case a snapshot of the element's current
      // state is taken and stored.
      return (ElementBoundsAndRotationInfo)element.GetValue(TransformingLayoutInfoProperty)
        ?? InitElementTransformingBoundsAndRotationInfo(element);
    }

    private static void SetElementOriginTransformScaleAndRotationInfo(Element element, ElementScaleAndRotationInfo value)
    {
      element.SetValue(OriginTransformProperty, value);
    }

    private static ElementScaleAndRotationInfo GetElementOriginTransformScaleAndRotationInfo(Element element)
    {
      return (ElementScaleAndRotationInfo)element.GetValue(OriginTransformProperty)
        ?? InitElementOriginTransformScaleAndRotationInfo(element);
    }

    /// <summary>
    /// Immutable snapshot of an element's bounds and rotation at gesture start.
    /// </summary>
    class ElementBoundsAndRotationInfo
    {
      public ElementBoundsAndRotationInfo(Rect bounds, double rotation)
      {
        this.bounds = bounds;
        this.rotation = rotation;
      }

      public Rect Bounds => bounds;

      public double Rotation => rotation;

      private readonly Rect bounds;

      private readonly double rotation;
    }

    /// <summary>
    /// Immutable snapshot of the scale and inverse rotation read from an element's render
    /// transform.
    /// </summary>
    class ElementScaleAndRotationInfo
    {
      public ElementScaleAndRotationInfo(Vector scale, double rotation)
      {
        this.scale = scale;
        this.rotation = rotation;
      }

      public Vector Scale => scale;

      public double Rotation => rotation;

      private readonly Vector scale;

      private readonly double rotation;
    }

    /// <summary>
    /// Attached properties holding the per-element snapshots; their null default is what the Get
    /// helpers treat as not yet taken.
    /// </summary>
    static readonly DependencyProperty TransformingLayoutInfoProperty =
      DependencyProperty.RegisterAttached(
        "ElementTransformingBoundsAndRotationInfo",
        typeof(ElementBoundsAndRotationInfo),
        typeof(ElementsTransformer),
        new PropertyMetadata(null));

    static readonly DependencyProperty OriginTransformProperty =
      DependencyProperty.RegisterAttached(
        "ElementOriginTransformScaleAndRotationInfo",
        typeof(ElementScaleAndRotationInfo),
        typeof(ElementsTransformer),
        new PropertyMetadata(null));

  }
}
