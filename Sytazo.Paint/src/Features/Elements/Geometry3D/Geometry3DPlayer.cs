/*
 * Drives expand and fold animations for one 3D geometry through a single auto-reversing storyboard
 * run on the geometry's Viewport3D. Expand rebuilds the storyboard and starts it, and the time
 * handler pauses it near its forward end. Fold resumes the paused storyboard so the reversed half
 * plays back. Completion is reported through Expanded and Folded, queued on the dispatcher and
 * guarded by the _isExpanding and _isFolding flags, which also block re-entry while an animation
 * runs. CreateAnimation registers its rotation targets on the viewport under unique names, and
 * Dispose or the next InitializeStoryboard unregisters them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

public abstract class Geometry3DPlayer<TGeometry3D> : IGeometry3DPlayer, IDisposable where TGeometry3D : GeometryVisual3D, new()
{
    /// <summary>
    /// Holds every name that CreateAnimation registered on the viewport, so that
    /// RemoveAllRegisteredName can unregister them; names are added only through
    /// GenerateUniqueNewName.
    /// </summary>
    private readonly List<string> _registeredNames = new();
    /// <summary>
    /// Used by InitializeStoryboard for the camera rotation; the GeometryVisual3D setter replaces
    /// it for each new non-null geometry.
    /// </summary>
    private CameraController _cameraController;
    /// <summary>
    /// Set by Expand and cleared in OnExpanded's queued work; while it is set, another Expand
    /// returns at once.
    /// </summary>
    private bool _isExpanding;
    private bool _isFolding;
    /// <summary>
    /// Keeps StopExpanding from re-entering when a CurrentTimeInvalidated raised by its own Seek
    /// lands back near the end; it is cleared together with _isExpanding in OnExpanded.
    /// </summary>
    private bool _isExpandingStopping;
    /// <summary>
    /// Same guard for StopFolding, cleared together with _isFolding in OnFolded.
    /// </summary>
    private bool _isFoldingStopping;

    /// <summary>
    /// The default Duration is five seconds, converted from the TimeSpan.
    /// </summary>
    protected Geometry3DPlayer(TGeometry3D geometry) : this(geometry, TimeSpan.FromSeconds(5))
    {
    }

    protected Geometry3DPlayer(TGeometry3D geometry, Duration duration)
    {
        // With AutoReverse, one Begin plays forward and then backward; expansion is paused near
        // the forward end, and Fold resumes it into the backward half.
        Storyboard = new Storyboard { AutoReverse = true };
        // Completed fires only after the backward half, so it is handled as the end of a fold.
        Storyboard.Completed += Storyboard_Completed;
        Storyboard.CurrentTimeInvalidated += Storyboard_CurrentTimeInvalidated;

        Geometry3D = geometry;
        Duration = duration;
        // The controller is built from the constructor's geometry and is rebuilt when
        // GeometryVisual3D is reassigned.
        _cameraController = new CameraController(geometry);
    }

    public void Dispose()
    {
        RemoveAllRegisteredName();
    }

    /// <inheritdoc />
    public virtual void Rotate()
    {
        // Rotate(axis, start, end) has an empty body here, so this call does nothing unless that
        // overload is overridden.
        this.Rotate(new Vector3D(0, 0, 0), 0, 360);
    }

    /// <inheritdoc />
    public virtual void Expand(int type)
    {
        this.Expand(type, 0, 1);
    }

    /// <inheritdoc />
    public virtual void Fold()
    {
        this.Fold(0, 1);
    }

    /// <summary>
    ///     停止所有动画
    /// </summary>
    public virtual void Stop()
    {
        // Each stop method returns at once when its animation is not running, so Stop does nothing
        // while idle.
        this.StopExpanding();
        this.StopFolding();
    }

    public virtual void Rotate(Vector3D axis, double start, double end)
    {
    }

    public virtual void Expand(int type, double start, double end)
    {
        // A second Expand while one is running is ignored; the flag is cleared only when
        // OnExpanded's queued work runs.
        if (_isExpanding)
        {
            return;
        }

        _isExpanding = true;
        // Marks the geometry as expanding but not expanded and turns off viewport clipping, so
        // parts moving past the viewport bounds stay visible; OnExpanded restores both.
        this.SetupExpandingState(true, false);
        this.SetViewportClipToBounds(false);

        // The storyboard is rebuilt before every expansion, which also unregisters names left from
        // the previous build.
        this.InitializeStoryboard(type);

        ExpandCenter = CalculateExpandingCenter(type);

        OnExpanding(type);

        var viewport = Visual3DHelper.GetViewport3D(Geometry3D);
        // Begun as controllable on the viewport, so the later Pause, Seek, Resume and SkipToFill
        // calls made with that same viewport can act on it.
        Storyboard.Begin(viewport, true);
    }

    public virtual void Fold(double start, double end)
    {
        if (_isFolding)
        {
            return;
        }

        // Folding needs an expansion that is paused at its forward end; before any Expand, or
        // while an expansion is still playing, Fold returns without effect.
        if (!Storyboard.GetIsPaused(Visual3DHelper.GetViewport3D(Geometry3D)))
        {
            return;
        }

        _isFolding = true;
        // While folding, the geometry stays flagged as expanding and not expanded; OnFolded clears
        // both flags.
        this.SetupExpandingState(true, false);
        this.SetViewportClipToBounds(false);

        FoldCenter = CalculateFoldingCenter();

        OnFolding();

        var viewport = Visual3DHelper.GetViewport3D(Geometry3D);
        // Resuming continues into the auto-reversed half, so the expansion plays backwards until
        // Completed reports the fold.
        Storyboard.Resume(viewport);
    }

    protected void OnExpanding(int type)
    {
        Expanding?.Invoke(this, new ExpandEventArgs
        {
            Center3D = ExpandCenter
        });
    }

    protected void OnExpanded()
    {
        // Queued on the calling thread's dispatcher at Normal priority, so Expanded is raised
        // after the current handler returns. The flag check lets only the first of several queued
        // calls, for example from both the time handler and StopExpanding, raise Expanded.
        Dispatcher.CurrentDispatcher.InvokeAsync(() =>
            {
                if (_isExpanding)
                {
                    // The geometry ends flagged as both expanding and expanded, with clipping
                    // turned back on.
                    this.SetupExpandingState(true, true);
                    this.SetViewportClipToBounds(true);

                    Expanded?.Invoke(this, new ExpandEventArgs
                    {
                        Center3D = ExpandCenter
                    });

                    _isExpanding = false;
                    _isExpandingStopping = false;
                }
            }
            , DispatcherPriority.Normal);
    }


    protected void OnFolding()
    {
        Folding?.Invoke(this, new FoldEventArgs { Center3D = FoldCenter });
    }

    protected void OnFolded()
    {
        // Also queued; the _isFolding check ignores a Completed that does not follow a Fold.
        Dispatcher.CurrentDispatcher.InvokeAsync(() =>
            {
                if (_isFolding)
                {
                    this.SetupExpandingState(false, false);
                    this.SetViewportClipToBounds(true);

                    Folded?.Invoke(this, new FoldEventArgs { Center3D = FoldCenter });

                    _isFolding = false;
                    _isFoldingStopping = false;
                }
            }
            , DispatcherPriority.Normal);
    }

    #region for Expand

    protected virtual void InitializeStoryboard(int type)
    {
        // Names from an earlier CreateAnimation are unregistered before the children are cleared,
        // so the viewport does not keep stale targets.
        RemoveAllRegisteredName();

        Storyboard.Children.Clear();

        // 相机启动旋转动画

        var rotateAxis = CalculateExpandingNormal(type);
        var upDirection = CalculateExpandingUpDirection(type);
        var camAnimation = _cameraController.CreateRotationAnimation(rotateAxis, upDirection, Duration);
        // The camera rotation starts only after one Duration, at 5 s with the default, so this
        // delay is part of the storyboard's total time.
        camAnimation.BeginTime = Duration.TimeSpan;
        Storyboard.Children.Add(camAnimation);
    }

    protected virtual Point3D CalculateExpandingCenter(int type)
    {
        return new Point3D();
    }

    protected virtual Vector3D CalculateExpandingNormal(int type)
    {
        // The default rotation axis is the geometry's Y axis after its transform.
        return ApplyGeometryTransform(new Vector3D(0, 1, 0));
    }

    public virtual Vector3D CalculateExpandingUpDirection(int type)
    {
        // The default up direction is -Z, transformed the same way.
        return ApplyGeometryTransform(new Vector3D(0, 0, -1));
    }

    #endregion

    #region for Fold

    protected virtual Point3D CalculateFoldingCenter()
    {
        return new Point3D();
    }

    /// <summary>
    /// Builds a separate storyboard that folds chains of components about their hinges; it is
    /// returned and not added to Storyboard.
    /// </summary>
    protected Storyboard CreateAnimation(IList<HingedComponents> hingedComponents, double angle = 90)
    {
        var storyboard = new Storyboard();

        var viewport = Visual3DHelper.GetViewport3D(Geometry3D);
        // RegisterName on the viewport needs a NameScope, so one is attached if none exists.
        if (NameScope.GetNameScope(viewport) == null)
        {
            NameScope.SetNameScope(viewport, new NameScope());
        }

        foreach (var hingedComponent in hingedComponents)
        {
            foreach (var model in hingedComponent.Components)
            {
                // Each model's existing transform is replaced by an empty group, so rotations from
                // earlier calls do not pile up.
                model.Transform = new Transform3DGroup();
            }
        }

        foreach (var hingedComponent in hingedComponents)
        {
            for (var j = 0; j < hingedComponent.Hinges.Count; j++)
            {
                // Hinge j rotates components 0 through j. With three components and two hinges,
                // component 0 gets hinge 0 and then hinge 1, component 1 gets hinge 1, and
                // component 2 stays fixed. Group children apply in order, so a later hinge also
                // carries the earlier folds with it.
                for (var i = 0; i <= j; i++)
                {
                    // Skips the step when there are more hinges than components.
                    if (i >= hingedComponent.Components.Count)
                    {
                        continue;
                    }

                    var hinge = hingedComponent.Hinges[j];
                    var rotationTransform = new RotateTransform3D
                    {
                        CenterX = hinge.Pivot.X,
                        CenterY = hinge.Pivot.Y,
                        CenterZ = hinge.Pivot.Z,
                        Rotation = new AxisAngleRotation3D
                        {
                            Axis = hinge.Axis
                        }
                    };

                    ((Transform3DGroup)hingedComponent.Components[i].Transform).Children.Add(rotationTransform);

                    // Each rotation runs from 0 to -angle (0 to -90 degrees by default) over the
                    // player's Duration, and all of them start together.
                    var rotationStoryboard = new DoubleAnimation
                    {
                        From = 0,
                        To = -angle,
                        Duration = Duration,
                        // NOTE: It seems that in some situation the expanding animation block the folding animation.
                        // Add FillBehavior.HoldEnd to solve this problem.
                        FillBehavior = FillBehavior.HoldEnd
                    };

                    // A GUID-based name cannot clash in the shared viewport scope, and it is
                    // recorded for later unregistering.
                    var name = this.GenerateUniqueNewName();
                    viewport.RegisterName(name, rotationTransform);

                    storyboard.Children.Add(rotationStoryboard);
                    Storyboard.SetTargetName(rotationStoryboard, name);
                    // Targets the Angle of the AxisAngleRotation3D held by the named
                    // RotateTransform3D.
                    Storyboard.SetTargetProperty(
                        rotationStoryboard,
                        new PropertyPath("Rotation.(AxisAngleRotation3D.Angle)"));
                }
            }
        }

        return storyboard;
    }

    #endregion

    protected Vector3D ApplyGeometryTransform(Vector3D vector)
    {
        // With no Transform, the vector is returned unchanged.
        var transform = Geometry3D.Transform;
        if (transform != null)
        {
            vector = transform.Transform(vector);
        }

        return vector;
    }

    private void Storyboard_Completed(object sender, EventArgs e)
    {
        this.OnFolded();
    }

    private void Storyboard_CurrentTimeInvalidated(object sender, EventArgs e)
    {
        var viewport = Visual3DHelper.GetViewport3D(Geometry3D);
        var currentTime = Storyboard.GetCurrentTime(viewport);
        var totalTime = GetTotalTime(Storyboard);
        // The last 4% of the forward run counts as its end: with a total of 10000 ms, the branch
        // runs once the current time passes 9600 ms. If the storyboard is already paused,
        // StopExpanding has paused it; otherwise it is paused now so that AutoReverse does not
        // start folding.
        if (currentTime.HasValue &&
            totalTime - currentTime.Value.TotalMilliseconds < totalTime / 25)
        {
            if (Storyboard.GetIsPaused(viewport))
            {
                this.OnExpanded();
            }
            else
            {
                // After OnExpanded clears _isExpanding, later invalidations in this window, such
                // as at the start of a fold, make StopExpanding return at once.
                this.StopExpanding();
            }
        }
    }

    private void StopExpanding()
    {
        if (!_isExpanding)
        {
            return;
        }

        if (_isExpandingStopping)
        {
            return;
        }

        _isExpandingStopping = true;

        //Note: 将动画的时间设置为total time
        var viewport = Visual3DHelper.GetViewport3D(Geometry3D);
        var totalTime = GetTotalTime(Storyboard);
        // Jumps to the end of the forward half; any CurrentTimeInvalidated this raises re-enters
        // StopExpanding and is absorbed by the stopping flag.
        Storyboard.Seek(viewport, TimeSpan.FromMilliseconds(totalTime), TimeSeekOrigin.BeginTime);

        // Storyboard.Pause seems to be asynchronous, making a blocking call to the viewport3d will guarantee it processes the call to pause before we move to the next line.
        Storyboard.Pause(viewport);
        // The dispatcher flush is skipped when the viewport is not loaded.
        if (viewport.IsLoaded)
        {
            viewport.Dispatcher.Invoke(() => { }, DispatcherPriority.Background);
        }

        // If the pause has not taken effect yet, OnExpanded is left to
        // Storyboard_CurrentTimeInvalidated, which calls it once the storyboard reports paused.
        if (Storyboard.GetIsPaused(viewport))
        {
            this.OnExpanded();
        }
    }

    private void StopFolding()
    {
        if (!_isFolding)
        {
            return;
        }

        if (_isFoldingStopping)
        {
            return;
        }

        _isFoldingStopping = true;

        var viewport = Visual3DHelper.GetViewport3D(Geometry3D);
        // SkipToFill moves straight to the end of the storyboard's active period, past the
        // reversed half.
        Storyboard.SkipToFill(viewport);
        if (viewport.IsLoaded)
        {
            viewport.Dispatcher.Invoke(() => { }, DispatcherPriority.Background);
        }
    }

    /// <summary>
    /// Returns the milliseconds of one forward pass: the largest begin time plus duration among the
    /// children, recursing into nested groups. A camera animation beginning at 5000 ms with a 5000
    /// ms duration gives 10000. AutoReverse and a group's own Duration are not counted, and a child
    /// with an Automatic or Forever duration adds only its begin time.
    /// </summary>
    private static double GetTotalTime(TimelineGroup group)
    {
        double totalTime = 0;
        foreach (var child in group.Children)
        {
            double time = 0;
            if (child.BeginTime != null)
            {
                time += child.BeginTime.Value.TotalMilliseconds;
            }

            if (child is TimelineGroup childGroup)
            {
                time += GetTotalTime(childGroup);
            }
            // Note: 直接添加timespan
            else if (child.Duration.HasTimeSpan)
            {
                time += child.Duration.TimeSpan.TotalMilliseconds;
            }

            if (time > totalTime)
            {
                totalTime = time;
            }
        }

        return totalTime;
    }

    private void SetupExpandingState(bool isExpanding, bool isExpanded)
    {
        Geometry3D.IsExpanded = isExpanded;
        Geometry3D.IsExpanding = isExpanding;
    }

    private void SetViewportClipToBounds(bool clipToBounds)
    {
        Visual3DHelper.GetViewport3D(Geometry3D).ClipToBounds = clipToBounds;
    }

    private void RemoveAllRegisteredName()
    {
        var viewport = Visual3DHelper.GetViewport3D(Geometry3D);
        // With no viewport, nothing can be unregistered, and the names stay listed for a later
        // call.
        if (viewport == null)
        {
            return;
        }

        foreach (var registeredName in _registeredNames)
        {
            viewport.UnregisterName(registeredName);
        }

        _registeredNames.Clear();
    }

    private string GenerateUniqueNewName()
    {
        var name = $"Rotation{Guid.NewGuid():N}";
        _registeredNames.Add(name);
        return name;
    }
    #region IGeometry3DPlayer

    /// <inheritdoc />
    public event System.EventHandler<ExpandEventArgs>? Expanding;
    /// <inheritdoc />
    public event System.EventHandler<ExpandEventArgs>? Expanded;
    /// <inheritdoc />
    public event System.EventHandler<FoldEventArgs>? Folding;
    /// <inheritdoc />
    public event System.EventHandler<FoldEventArgs>? Folded;
    /// <inheritdoc />
    public GeometryVisual3D? GeometryVisual3D
    {
        get => Geometry3D; set
        {
            // Null clears Geometry3D but keeps the previous camera controller; a geometry of any
            // other type throws ArgumentException.
            if (value == null)
            {
                Geometry3D = null!;
                return;
            }
            if (value is not TGeometry3D geometry3D)
            {
                throw new ArgumentException($"{nameof(TGeometry3D)} expected.");
            }
            Geometry3D = geometry3D;
            // The camera controller is rebuilt so that camera rotations follow the new geometry.
            _cameraController = new CameraController(geometry3D);
        }
    }

    #endregion
    /// <summary>
    ///     展开和折叠使用的动画
    /// </summary>
    protected Storyboard Storyboard { get; }

    /// <summary>
    ///     展开动画的中心
    /// </summary>
    protected Point3D ExpandCenter { get; set; }

    /// <summary>
    ///     折叠动画的中心
    /// </summary>
    protected Point3D FoldCenter { get; set; }

   

    public TGeometry3D Geometry3D { get; private set; }

    /// <summary>
    /// Sets the length of each hinge rotation and of the camera rotation, and the delay before the
    /// camera rotation starts; a change affects only storyboards built afterwards.
    /// </summary>
    public Duration Duration { get; set; }
}
