// Stand-in for the Syncfusion package, written from the project's calls: a text input whose pattern follows the mask.
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Inputs;

/// <summary>Mask characters 0 9 # L ? A become the input's pattern (digit, digit, digit or sign, letter, letter, alphanumeric).</summary>
public class SfMaskedTextBox : ComponentBase
{
    [Parameter] public string Mask { get; set; }
    [Parameter] public string Value { get; set; }
    [Parameter] public EventCallback<string> ValueChanged { get; set; }
    [Parameter] public Expression<Func<string>> ValueExpression { get; set; }
    [Parameter] public string Placeholder { get; set; }
    [Parameter] public string CssClass { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "input");
        builder.AddAttribute(1, "type", "text");
        builder.AddAttribute(2, "class", CssClass);
        builder.AddAttribute(3, "placeholder", Placeholder);
        builder.AddAttribute(4, "title", Mask);
        builder.AddAttribute(5, "pattern", Mask == null ? null : string.Concat(Mask.Select(Pattern)));
        builder.AddAttribute(6, "maxlength", Mask?.Length);
        builder.AddAttribute(7, "value", Value);
        builder.AddAttribute(8, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => ValueChanged.InvokeAsync(Value = e.Value?.ToString())));
        builder.CloseElement();
    }

    private static string Pattern(char c) => c switch
    {
        '0' or '9' => "[0-9]",
        '#' => "[0-9+\\-]",
        'L' or '?' => "[A-Za-z]",
        'A' => "[A-Za-z0-9]",
        _ => Regex.Escape(c.ToString())
    };
}
