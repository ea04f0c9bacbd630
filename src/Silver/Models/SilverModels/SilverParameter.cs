/*
 * Configured values with how they are evaluated, and the text, class and icon settings of a
 * button.
 */
namespace Silver.Models.SilverModels;

/// <summary>A configured value and how to evaluate it.</summary>
public class SilverParameter
{
    public string Value { get; set; }
    /// <summary>
    /// Defaults to Text, the first member, when unset.
    /// </summary>
    public SilverParameterType ParameterType { get; set; }
}

public enum SilverParameterType { Text, T_X, HtmlMarkup, BusinessEntityAttribute }

public class SilverButtonStyle
{
    public string ButtonText { get; set; }
    public string ButtonClass { get; set; }
    public string Icon { get; set; }
    public bool IconFirst { get; set; }
    public bool IconOnly { get; set; }
}
