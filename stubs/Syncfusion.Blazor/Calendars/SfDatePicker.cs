// Stand-in for the Syncfusion package, written from the project's calls: a date input bound to Value.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Calendars;

/// <summary>TValue is DateTime or DateTime?. Format is the caller's display format; the browser's date input shows its own.</summary>
public class SfDatePicker<TValue> : ComponentBase
{
    private ElementReference input;

    [Parameter] public TValue Value { get; set; }
    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
    [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }
    [Parameter] public DateTime Min { get; set; }
    [Parameter] public DateTime Max { get; set; }
    [Parameter] public string Format { get; set; }
    [Parameter] public string Placeholder { get; set; }
    [Parameter] public string CssClass { get; set; }
    [Parameter] public string Width { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected virtual string InputType => "date";
    protected virtual string InputFormat => "yyyy-MM-dd";

    /// <summary>Moves the focus into the input, where the browser's picker opens.</summary>
    public async Task ShowPopupAsync() => await input.FocusAsync();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "input");
        builder.AddAttribute(1, "type", InputType);
        builder.AddAttribute(2, "class", CssClass);
        builder.AddAttribute(3, "style", Width == null ? null : "width:" + Width);
        builder.AddAttribute(4, "placeholder", Placeholder);
        builder.AddAttribute(5, "min", Min == default ? null : DateText.Format(Min, InputFormat));
        builder.AddAttribute(6, "max", Max == default ? null : DateText.Format(Max, InputFormat));
        builder.AddAttribute(7, "value", DateText.Format(Value, InputFormat));
        builder.AddAttribute(8, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => ValueChanged.InvokeAsync(Value = DateText.Parse<TValue>(e.Value))));
        builder.AddElementReferenceCapture(9, element => input = element);
        builder.CloseElement();
        builder.AddContent(10, ChildContent);
    }
}

/// <summary>A date-and-time input (datetime-local).</summary>
public class SfDateTimePicker<TValue> : SfDatePicker<TValue>
{
    protected override string InputType => "datetime-local";
    protected override string InputFormat => "yyyy-MM-ddTHH:mm";
}

/// <summary>Event settings of a date picker; the project sets none.</summary>
public class DatePickerEvents<TValue> : ComponentBase { }

/// <summary>Event settings of a date-time picker; the project sets none.</summary>
public class DateTimePickerEvents<TValue> : ComponentBase { }
