// Stand-in for the Syncfusion package, written from the project's calls: a radio input, checked when Checked equals Value.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Buttons;

/// <summary>Not generic: the project binds string values only, and a generic one could not take a method group as CheckedChanged.</summary>
public class SfRadioButton : ComponentBase
{
    [Parameter] public string Checked { get; set; }
    [Parameter] public EventCallback<string> CheckedChanged { get; set; }
    [Parameter] public string Value { get; set; }
    [Parameter] public string Label { get; set; }
    [Parameter] public string CssClass { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "label");
        builder.AddAttribute(1, "class", CssClass);
        builder.OpenElement(2, "input");
        builder.AddAttribute(3, "type", "radio");
        builder.AddAttribute(4, "value", Value);
        builder.AddAttribute(5, "checked", Value != null && Value == Checked);
        builder.AddAttribute(6, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChange));
        builder.CloseElement();
        builder.AddContent(7, Label);
        builder.CloseElement();
    }

    private Task OnChange() => CheckedChanged.InvokeAsync(Checked = Value);
}
