// Stand-in for the Syncfusion package, written from the project's calls: a checkbox bound to Checked.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Inputs;

namespace Syncfusion.Blazor.Buttons;

/// <summary>TValue is bool or bool?; a null value shows as mixed. Other attributes (id, onchange) go onto the input.</summary>
public class SfCheckBox<TValue> : ComponentBase
{
    [Parameter] public TValue Checked { get; set; }
    [Parameter] public EventCallback<TValue> CheckedChanged { get; set; }
    [Parameter] public Expression<Func<TValue>> CheckedExpression { get; set; }
    [Parameter] public string Label { get; set; }
    [Parameter] public string CssClass { get; set; }
    [Parameter] public bool Disabled { get; set; }
    [Parameter] public bool Indeterminate { get; set; }
    [Parameter] public bool EnableTriState { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public IReadOnlyDictionary<string, object> Attributes { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "label");
        builder.AddAttribute(1, "class", CssClass);
        builder.OpenElement(2, "input");
        builder.AddMultipleAttributes(3, Attributes);
        builder.AddAttribute(4, "type", "checkbox");
        builder.AddAttribute(5, "checked", Checked is true);
        builder.AddAttribute(6, "aria-checked", Indeterminate || Checked == null ? "mixed" : null);
        builder.AddAttribute(7, "disabled", Disabled);
        builder.AddAttribute(8, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChange));
        builder.CloseElement();
        builder.AddContent(9, Label);
        builder.CloseElement();
    }

    private async Task OnChange(ChangeEventArgs e)
    {
        // A change only ever gives true or false and EnableTriState is never read, so a click
        // cannot bring back the null state as Syncfusion's tri-state checkbox allows.
        Checked = (TValue)(object)(e.Value is true);
        await CheckedChanged.InvokeAsync(Checked);
        await Captured.Raise(Attributes, "onchange", e);
    }
}
