// Stand-in for the Syncfusion package, written from the project's calls: a colour input bound to Value.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Inputs;

/// <summary>The colour input holds #rrggbb; an alpha part of the incoming value is not shown.</summary>
public class SfColorPicker : ComponentBase
{
    [Parameter] public string Value { get; set; }
    [Parameter] public EventCallback<string> ValueChanged { get; set; }
    [Parameter] public bool EnableOpacity { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "input");
        builder.AddAttribute(1, "type", "color");
        builder.AddAttribute(2, "value", Value?.Length > 7 && Value[0] == '#' ? Value[..7] : Value);
        builder.AddAttribute(3, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => ValueChanged.InvokeAsync(Value = e.Value?.ToString())));
        builder.CloseElement();
    }
}
