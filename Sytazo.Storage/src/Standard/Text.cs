using System.Globalization;

namespace Sytazo.Storage.Standard;

/// <summary>
///     字体样式，以 WPF 的名称保存，例如 "Italic"
/// </summary>
public class FontStyle : EnumType
{
    public static implicit operator FontStyle(System.Windows.FontStyle style) => new FontStyle { Value = style.ToString() };

    /// <summary>
    /// A null or empty value gives the normal style.
    /// </summary>
    public static implicit operator System.Windows.FontStyle(FontStyle style) => string.IsNullOrEmpty(style?.Value)
        ? System.Windows.FontStyles.Normal
        : (System.Windows.FontStyle)new System.Windows.FontStyleConverter().ConvertFromInvariantString(style.Value);
}

/// <summary>
///     字体粗细，以 WPF 的名称保存，例如 "Bold"
/// </summary>
public class FontWeight : EnumType
{
    public static implicit operator FontWeight(System.Windows.FontWeight weight) => new FontWeight { Value = weight.ToString() };

    /// <summary>
    /// A null or empty value gives the normal weight.
    /// </summary>
    public static implicit operator System.Windows.FontWeight(FontWeight weight) => string.IsNullOrEmpty(weight?.Value)
        ? System.Windows.FontWeights.Normal
        : (System.Windows.FontWeight)new System.Windows.FontWeightConverter().ConvertFromInvariantString(weight.Value);
}

/// <summary>
///     字体，保存字体名称与可选的基地址
/// </summary>
public class FontFamily : CompoundType
{
    public string Source { get; set; }

    public string BaseUri { get; set; }

    public override StorableNode Deparse()
    {
        return new StorableNode(Name, new Dictionary<string, object>
        {
            { nameof(Source), Source },
            { nameof(BaseUri), BaseUri }
        });
    }

    public override void Parse(StorableNode node)
    {
        Source = node.GetChildValue(nameof(Source), null);
        var baseUri = node.GetChildValue(nameof(BaseUri), null);
        BaseUri = string.IsNullOrEmpty(baseUri) ? null : baseUri;
    }

    public static implicit operator FontFamily(System.Windows.Media.FontFamily family) => family == null
        ? null
        : new FontFamily { Source = family.Source, BaseUri = family.BaseUri?.ToString() };

    public static implicit operator System.Windows.Media.FontFamily(FontFamily family)
    {
        if (family == null) return null;
        return string.IsNullOrEmpty(family.BaseUri)
            ? new System.Windows.Media.FontFamily(family.Source)
            : new System.Windows.Media.FontFamily(new System.Uri(family.BaseUri), family.Source);
    }
}

/// <summary>
///     文字装饰，按位置名称以逗号分隔保存，例如 "Underline,Strikethrough"
/// </summary>
public class TextDecorationCollection : EncodedType
{
    public IList<string> Decorations { get; private set; } = new List<string>();

    public override string Encode() => string.Join(",", Decorations);

    /// <summary>
    /// Empty entries are dropped, so "" decodes to no decoration.
    /// </summary>
    public override bool TryDecode(string value)
    {
        Decorations = (value ?? string.Empty).Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
        return true;
    }

    public static implicit operator TextDecorationCollection(System.Windows.TextDecorationCollection decorations)
    {
        if (decorations == null) return null;
        var result = new TextDecorationCollection();
        foreach (var location in decorations.Select(d => d.Location.ToString()).Distinct())
            result.Decorations.Add(location);
        return result;
    }

    /// <summary>
    /// Names that are not a TextDecorationLocation are skipped.
    /// </summary>
    public static implicit operator System.Windows.TextDecorationCollection(TextDecorationCollection decorations)
    {
        var result = new System.Windows.TextDecorationCollection();
        foreach (var name in decorations?.Decorations ?? new List<string>())
        {
            if (Enum.TryParse(name, out System.Windows.TextDecorationLocation location))
                result.Add(new System.Windows.TextDecoration { Location = location });
        }

        return result;
    }
}

/// <summary>
///     虚线样式，编码为 "Offset;Dash,Dash,..."
/// </summary>
public class DashStyle : EncodedType
{
    public IList<double> Dashes { get; set; } = new List<double>();

    public double Offset { get; set; }

    public override string Encode() => Offset.ToString("R", CultureInfo.InvariantCulture) + ";" +
                                       (Dashes == null ? string.Empty : Join(Dashes.ToArray()));

    public override bool TryDecode(string value)
    {
        var parts = value?.Split(';');
        if (parts == null || parts.Length != 2 ||
            !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var offset))
            return false;
        var dashes = new List<double>();
        foreach (var dash in parts[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            if (!double.TryParse(dash, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) return false;
            dashes.Add(d);
        }

        Offset = offset;
        Dashes = dashes;
        return true;
    }

    public static implicit operator DashStyle(System.Windows.Media.DashStyle style) => style == null
        ? null
        : new DashStyle { Dashes = style.Dashes.ToList(), Offset = style.Offset };

    public static implicit operator System.Windows.Media.DashStyle(DashStyle style) => style == null
        ? null
        : new System.Windows.Media.DashStyle(style.Dashes ?? new List<double>(), style.Offset);
}
