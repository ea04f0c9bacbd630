// Stand-in for the Syncfusion package, written from the project's calls: a text input (or textarea) bound to Value.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Inputs;

/// <summary>Value follows the change event; other attributes (id, name, maxlength, oninput …) go onto the element.</summary>
public class SfTextBox : ComponentBase
{
    [Parameter] public string Value { get; set; }
    [Parameter] public EventCallback<string> ValueChanged { get; set; }
    [Parameter] public Expression<Func<string>> ValueExpression { get; set; }
    [Parameter] public bool Multiline { get; set; }
    /// <summary>
    /// Any Type other than Password renders as plain text here. The package renders the matching
    /// input type.
    /// </summary>
    [Parameter] public InputType Type { get; set; }
    [Parameter] public string Placeholder { get; set; }
    [Parameter] public string CssClass { get; set; }
    [Parameter] public string Width { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public IReadOnlyDictionary<string, object> Attributes { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, Multiline ? "textarea" : "input");
        builder.AddMultipleAttributes(1, Attributes);
        if (!Multiline)
            builder.AddAttribute(2, "type", Type == InputType.Password ? "password" : "text");
        builder.AddAttribute(3, "class", Captured.Class(CssClass, Attributes));
        builder.AddAttribute(4, "style", Width == null ? null : "width:" + Width);
        builder.AddAttribute(5, "placeholder", Placeholder);
        builder.AddAttribute(6, "value", Value);
        builder.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChange));
        builder.CloseElement();
    }

    private async Task OnChange(ChangeEventArgs e)
    {
        Value = e.Value?.ToString();
        await ValueChanged.InvokeAsync(Value);
        await Captured.Raise(Attributes, "onchange", e);
    }
}
