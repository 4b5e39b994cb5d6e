/*
 * Pairs a list of models with the hinges that fold them; in CreateAnimation, component i is turned
 * by hinge i and every later hinge.
 */
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Features.Elements.Geometry3D;
/// <summary>
///     组装组件
/// </summary>
public class HingedComponents
{
    private readonly IList<Model3D> _components;
    private readonly IList<Hinge> _hinges;

    /// <summary>
    ///  组件
    /// </summary>
    public IList<Model3D> Components => _components;
    /// <summary>
    ///     折叠动画的铰链
    /// </summary>
    public IList<Hinge> Hinges => _hinges;

    public HingedComponents([NotNull] IList<Model3D> components, [NotNull] IList<Hinge> hinges)
    {
        // Both lists are stored as given, not copied, so later changes by the caller show through
        // Components and Hinges; a null list throws.
        _components = components ?? throw new System.ArgumentNullException(nameof(components));
        _hinges = hinges ?? throw new System.ArgumentNullException(nameof(hinges));
    }
}
