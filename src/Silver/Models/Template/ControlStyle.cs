using System.Globalization;

namespace Silver.Models.Template;

/// <summary>Layout classes and inline CSS of a card control.</summary>
public class ControlStyle
{
    public string Class { get; set; }
    public string Alignment { get; set; }
    public string Justify { get; set; }
    public bool Wrap { get; set; }
    /// <summary>"v" stacks children vertically, anything else lays them out in a row.</summary>
    public string Direction { get; set; }
    /// <summary>CSS property name to value.</summary>
    public Dictionary<string, string> Css { get; set; } = new();

    public string GetStyleString(bool important) =>
        string.Concat(Css.Where(x => !string.IsNullOrEmpty(x.Value))
            .Select(x => $"{x.Key}:{x.Value}{(important ? " !important" : "")};"));
}

/// <summary>A CSS length, e.g. 10px or 25%.</summary>
public class StyleValue
{
    public double? Value { get; set; }
    public string Unit { get; set; } = "px";

    public bool HasActiveSize => Value.HasValue;

    public string GetStyleValueString() =>
        Value.HasValue ? Value.Value.ToString(CultureInfo.InvariantCulture) + Unit : "";
}
