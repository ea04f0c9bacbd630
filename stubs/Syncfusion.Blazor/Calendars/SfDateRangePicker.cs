// Stand-in for the Syncfusion package, written from the project's calls: two date inputs for StartDate and EndDate.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Calendars;

/// <summary>Other attributes (oninput …) go onto the wrapper, which sees the inputs' events.</summary>
public class SfDateRangePicker<TValue> : ComponentBase
{
    private ElementReference start;

    [Parameter] public TValue StartDate { get; set; }
    [Parameter] public EventCallback<TValue> StartDateChanged { get; set; }
    [Parameter] public Expression<Func<TValue>> StartDateExpression { get; set; }
    [Parameter] public TValue EndDate { get; set; }
    [Parameter] public EventCallback<TValue> EndDateChanged { get; set; }
    [Parameter] public Expression<Func<TValue>> EndDateExpression { get; set; }
    [Parameter] public DateTime Min { get; set; }
    [Parameter] public DateTime Max { get; set; }
    [Parameter] public string Placeholder { get; set; }
    [Parameter] public string CssClass { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public IReadOnlyDictionary<string, object> Attributes { get; set; }

    /// <summary>Moves the focus into the start input, where the browser's picker opens.</summary>
    public async Task ShowPopupAsync() => await start.FocusAsync();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Two native date inputs stand in for the single text box and range calendar popup of the
        // Syncfusion picker. Each input sets its own end on its own. Placeholder becomes a title
        // tooltip here, while Syncfusion shows it as placeholder text in the box.
        builder.OpenElement(0, "span");
        builder.AddMultipleAttributes(1, Attributes);
        builder.AddAttribute(2, "class", CssClass);
        builder.AddAttribute(3, "title", Placeholder);
        builder.OpenRegion(4);
        AddInput(builder, StartDate, e => StartDateChanged.InvokeAsync(StartDate = DateText.Parse<TValue>(e.Value)), element => start = element);
        builder.CloseRegion();
        builder.AddContent(5, " – ");
        builder.OpenRegion(6);
        AddInput(builder, EndDate, e => EndDateChanged.InvokeAsync(EndDate = DateText.Parse<TValue>(e.Value)), null);
        builder.CloseRegion();
        builder.CloseElement();
    }

    private void AddInput(RenderTreeBuilder builder, TValue value, Func<ChangeEventArgs, Task> changed, Action<ElementReference> capture)
    {
        builder.OpenElement(0, "input");
        builder.AddAttribute(1, "type", "date");
        builder.AddAttribute(2, "min", Min == default ? null : DateText.Format(Min, "yyyy-MM-dd"));
        builder.AddAttribute(3, "max", Max == default ? null : DateText.Format(Max, "yyyy-MM-dd"));
        builder.AddAttribute(4, "value", DateText.Format(value, "yyyy-MM-dd"));
        builder.AddAttribute(5, "onchange", EventCallback.Factory.Create(this, changed));
        if (capture != null)
            builder.AddElementReferenceCapture(6, capture);
        builder.CloseElement();
    }
}
