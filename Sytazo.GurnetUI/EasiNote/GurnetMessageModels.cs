namespace Sytazo.GurnetUI.EasiNote;

/// <summary>
/// How the buttons of a prompt box are laid out.
/// </summary>
public enum PromptBoxLayout
{
    /// <summary>One confirm button under the message.</summary>
    OneButtonVB,
}

/// <summary>
/// The size a message is shown at.
/// </summary>
public enum GurnetMessageWindowMode
{
    /// <summary>Sized for a PC screen.</summary>
    Normal,

    /// <summary>Large, for a display or whiteboard seen from a distance.</summary>
    Display,
}

/// <summary>
/// A prompt: title, message, button layout and size.
/// </summary>
public class GurnetMessageViewModel
{
    public string? Title { get; set; }

    public object? Content { get; set; }

    public PromptBoxLayout Layout { get; set; }

    public GurnetMessageWindowMode WindowMode { get; set; }
}

/// <summary>
/// The answer to a prompt: true for its confirm button, null when it was closed without one.
/// </summary>
public class GurnetMessageResult
{
    public GurnetMessageResult(bool? result) => Result = result;

    public bool? Result { get; }
}

/// <summary>
/// A question with a confirm and a cancel button, and an optional close button.
/// </summary>
public class GurnetCommonMessageViewModel
{
    public string? Title { get; set; }

    public object? Content { get; set; }

    public bool IsCloseButtonVisible { get; set; }
}

/// <summary>
/// The answer to a question: true for confirm, false for cancel, null when it was closed without either.
/// </summary>
public class GurnetCommonMessageResult
{
    public GurnetCommonMessageResult(bool? result) => Result = result;

    public bool? Result { get; }
}
