/*
 * Abstract Element adapter; subclasses supply the element type handled and build the part data.
 */
using System;
using System.Windows;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Framework.Partial;

public abstract class ElementLineAdapter : IElementPartialAdapter<Element>
{
    public abstract Type ElementType { get; }
    public abstract ElementPartialData GetPartCollection(Element element);
}
