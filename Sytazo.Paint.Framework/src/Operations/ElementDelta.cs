namespace Sytazo.Paint.Framework.Operations;

/// <summary>
/// Holds one element's save info from before and after a change. The values are set once in the
/// constructor and only read afterwards.
/// </summary>
public class ElementDelta
{
    private Element _element;
    private ElementSaveInfo _before;
    private ElementSaveInfo _after;

    /// <summary>
    /// Constructs an instance for the element changes
    /// </summary>
    public ElementDelta(Element element, ElementSaveInfo before, ElementSaveInfo after)
    {
        After = after;
        Before = before;
        Element = element;
    }

    /// <summary>
    /// Corresponding data element
    /// </summary>
    public Element Element
    {
        get => _element;
        private set => _element = value;
    }

    /// <summary> Element data before changes. </summary>
    public ElementSaveInfo Before
    {
        get => _before;
        private set => _before = value;
    }

    /// <summary> Element data after changes. </summary>
    public ElementSaveInfo After
    {
        get => _after;
        private set => _after = value;
    }
}
