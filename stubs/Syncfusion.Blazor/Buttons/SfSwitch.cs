// Stand-in for the Syncfusion package, written from the project's calls: a switch (checkbox) bound to Checked.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Buttons;

/// <summary>Shows OnLabel or OffLabel beside the box; a change raises CheckedChanged, then ValueChange.</summary>
public class SfSwitch<TValue> : ComponentBase
{
    [Parameter] public TValue Checked { get; set; }
    [Parameter] public EventCallback<TValue> CheckedChanged { get; set; }
    [Parameter] public Expression<Func<TValue>> CheckedExpression { get; set; }
    [Parameter] public EventCallback<ChangeEventArgs<TValue>> ValueChange { get; set; }
    [Parameter] public string ID { get; set; }
    [Parameter] public string CssClass { get; set; }
    [Parameter] public string OnLabel { get; set; }
    [Parameter] public string OffLabel { get; set; }
    [Parameter] public bool Disabled { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "label");
        builder.AddAttribute(1, "class", CssClass);
        builder.OpenElement(2, "input");
        builder.AddAttribute(3, "type", "checkbox");
        builder.AddAttribute(4, "role", "switch");
        builder.AddAttribute(5, "id", ID);
        // Drawn as a native checkbox with plain text beside it, where the Syncfusion switch draws
        // its own styled track with OnLabel and OffLabel inside it.
        builder.AddAttribute(6, "checked", Checked is true);
        builder.AddAttribute(7, "disabled", Disabled);
        builder.AddAttribute(8, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChange));
        builder.CloseElement();
        builder.AddContent(9, Checked is true ? OnLabel : OffLabel);
        builder.CloseElement();
    }

    private async Task OnChange(ChangeEventArgs e)
    {
        Checked = (TValue)(object)(e.Value is true);
        await CheckedChanged.InvokeAsync(Checked);
        await ValueChange.InvokeAsync(new ChangeEventArgs<TValue> { Checked = Checked });
    }
}
